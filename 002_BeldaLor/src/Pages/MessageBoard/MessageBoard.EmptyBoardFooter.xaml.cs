/*
 * Builds the footer for the message board list: a stack holding a centered label that shows
 * localized empty-board text and a spacer label below it, with height and visibility bound to
 * properties of the inherited binding context. Font and color come from resources looked up on the
 * page first, then on the application.
 */
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MessageBoard
{
    public partial class MessageBoard : ContentPageBase
    {
        /// <summary>
        /// Each read yields a new template, and each template use builds a fresh footer.
        /// </summary>
        private DataTemplate EmptyBoardFooterTemplate => new DataTemplate(() => CreateEmptyBoardFooter());

        private View CreateEmptyBoardFooter()
        {
            var layout = new StackLayout();

            var emptyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(20, 0)
            };
            emptyLabel.SetBinding(VisualElement.HeightRequestProperty, "noticesBoardIsEmptyHeight");
            emptyLabel.FontSize = 23;
            // The resource must be stored as OnPlatform<string>, or this cast throws; the
            // conversion to string picks the current platform's value.
            emptyLabel.FontFamily = (string)(OnPlatform<string>)FindResource("open-sans-semiBold");
            emptyLabel.TextColor = (Color)FindResource("DashboardIconColor");
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, "noticesBoardIsEmpty");
            // The text is resolved once, when the footer is built.
            emptyLabel.Text = (string)((IMarkupExtension)new LocalizationExtension { text = "MuralPostsEmpty" }).ProvideValue(null);
            layout.Children.Add(emptyLabel);

            var spacerLabel = new Label
            {
                Text = ""
            };
            spacerLabel.SetBinding(VisualElement.HeightRequestProperty, "labelSpaceScroolIconChatBotHeight");
            layout.Children.Add(spacerLabel);

            return layout;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The page has no such key, so the application dictionary is used; its indexer throws
            // if the key is missing there too.
            return Application.Current.Resources[key];
        }
    }
}
