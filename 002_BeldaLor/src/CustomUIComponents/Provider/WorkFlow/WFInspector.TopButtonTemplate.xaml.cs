/*
 * Builds the view for one top button of the inspector in code rather than XAML. The view is a
 * tappable, padded column whose width follows a bound value. It wraps a badge view holding a large
 * icon glyph above a short description. The icon, its colour, the description and the badge text
 * come from bindings on whatever binding context the view receives. Fonts and colours are looked
 * up as resources, first on this control and then application-wide.
 */
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control;
using Syncfusion.XForms.BadgeView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Provider.WorkFlow
{
    public partial class WFInspector : ContentView
    {
        private View LoadTopButtonTemplate()
        {
            var buttonLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Spacing = 2d,
                Margin = new Thickness(0d),
                Padding = new Thickness(10d, 2d)
            };
            // Unlike the other bindings here, this one names an explicit source, so the width
            // comes from @this rather than from the button's binding context.
            buttonLayout.SetBinding(VisualElement.WidthRequestProperty, new Binding("topButtonWidth", source: @this));

            var tapGesture = new TapGestureRecognizer();
            // Only the outer layout handles taps, and the badge and both labels are
            // input-transparent, so touches on them fall through to this recognizer.
            tapGesture.Tapped += topButtonTapped;
            buttonLayout.GestureRecognizers.Add(tapGesture);

            var badgeView = new SfBadgeView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };
            badgeView.SetBinding(SfBadgeView.BadgeTextProperty, new Binding("badgeValue"));
            badgeView.BadgeSettings = new BadgeSetting
            {
                BadgeType = BadgeType.None,
                BackgroundColor = Color.Red,
                BadgeAnimation = BadgeAnimation.Scale,
                BadgeAlignment = BadgeAlignment.Center
            };

            var contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var iconLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                InputTransparent = true,
                FontSize = 40d,
                FontFamily = (string)(OnPlatform<string>)FindTemplateResource("fa-solid"),
                Margin = new Thickness(0d, 8d, 0d, 0d)
            };
            iconLabel.SetBinding(Label.TextProperty, new Binding("icon"));
            iconLabel.SetBinding(Label.TextColorProperty, new Binding("iconColor"));
            contentLayout.Children.Add(iconLabel);

            // Long descriptions are cut after three lines, with the ellipsis at the tail.
            var descriptionLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                InputTransparent = true,
                TextColor = (Color)FindTemplateResource("SubItemTextColor"),
                FontSize = 13d,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 3
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("description"));
            contentLayout.Children.Add(descriptionLabel);

            // The labels sit in the column, the column is the badge's single content, and the
            // badge is the only child of the tappable layout.
            badgeView.Content = contentLayout;
            buttonLayout.Children.Add(badgeView);

            return buttonLayout;
        }

        /// <summary>
        /// A key defined on this control wins over the application's value of the same name. The
        /// fallback uses the dictionary indexer, which throws on a missing key instead of returning
        /// null.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
