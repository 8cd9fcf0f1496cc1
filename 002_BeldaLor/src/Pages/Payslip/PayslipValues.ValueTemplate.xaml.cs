/*
 * Builds the view for a single payslip figure: a small one-line caption above a large number, both
 * bound to the current binding context.
 */
using Xamarin.Forms;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        /// <summary>
        /// Each call returns a fresh view tree, so the result can be used as a per-item template.
        /// </summary>
        private View CreateValueTemplate()
        {
            Label captionLabel = new Label
            {
                FontSize = 11,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["open-sans-light"],
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The path is resolved against whatever binding context the view receives, so the
            // context item must expose a label member.
            captionLabel.SetBinding(Label.TextProperty, new Binding("label"));

            Label valueLabel = new Label
            {
                FontSize = 28,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // One-way binding from value through the app-level floatConverter resource, which
            // receives the string "2" as its converter parameter.
            valueLabel.SetBinding(Label.TextProperty, new Binding("value", BindingMode.OneWay, (IValueConverter)Application.Current.Resources["floatConverter"], "2"));

            // Caption is added first, so it stays on top, pushed to the start of the padded white
            // panel while the value is pushed to the end.
            StackLayout stl = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Children =
                {
                    captionLabel,
                    valueLabel
                },
            };
            return stl;
        }
    }
}
