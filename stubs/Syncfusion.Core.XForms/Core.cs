// Stand-in for Syncfusion's core package: SfBorder (a ContentView that holds its border colour, widths
// and corner radius) and SfTextInputLayout (a StackLayout that shows its Hint above the Entry it holds).
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfBorder), default(CornerRadius));
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double BorderWidth { get; set; }
        public Thickness BorderThickness { get; set; }
        public bool HasShadow { get; set; }
    }
}

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType { Filled }

    public class SfTextInputLayout : StackLayout
    {
        readonly Label hint = new Label();
        public SfTextInputLayout() => Children.Add(hint);
        public string Hint { get => hint.Text; set => hint.Text = value; }
        public ContainerType ContainerType { get; set; }
        public bool EnablePasswordVisibilityToggle { get; set; }
    }
}
