// Stand-in for Syncfusion's SfBadgeView: a Grid that holds its Content and, over it, a Label with
// BadgeText (hidden while the text is empty) coloured by BadgeSettings.BackgroundColor.
using Xamarin.Forms;

namespace Syncfusion.XForms.BadgeView
{
    public enum BadgeType { None }
    public enum BadgeAnimation { Scale }
    public enum BadgeAlignment { Center }

    /// <summary>
    /// Only BackgroundColor is used, copied once when BadgeSettings is set. The badge always sits
    /// at the top end without animation, while Syncfusion's badge view styles, places and animates
    /// it by these settings.
    /// </summary>
    public class BadgeSetting
    {
        public Color BackgroundColor { get; set; }
        public BadgeType BadgeType { get; set; }
        public BadgeAnimation BadgeAnimation { get; set; }
        public BadgeAlignment BadgeAlignment { get; set; }
    }

    public class SfBadgeView : Grid
    {
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SfBadgeView), null, propertyChanged: (b, o, n) =>
        {
            var view = (SfBadgeView)b;
            view.badge.Text = (string)n;
            view.badge.IsVisible = !string.IsNullOrEmpty((string)n);
        });

        readonly Label badge = new Label { IsVisible = false, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
        View content;
        BadgeSetting settings;

        public SfBadgeView() => Children.Add(badge);

        public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }
        public BadgeSetting BadgeSettings { get => settings; set { settings = value; badge.BackgroundColor = value.BackgroundColor; } }

        public View Content
        {
            get => content;
            set
            {
                if (content != null) Children.Remove(content);
                content = value;
                Children.Insert(0, content);
            }
        }
    }
}
