/*
 * Builds a swipe-style view in code: a layout filling its parent holds a 120-unit-wide panel
 * pinned to the right edge. The panel stacks an icon over a localized caption in two equal rows,
 * with colors taken from dynamic resources. Tapping the panel runs the page's sendReceiptCommand,
 * passing the view's binding context as the parameter.
 */
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MessageBoard
{
    public partial class MessageBoard
    {
        private View CreateSendReceiptSwipeView()
        {
            AbsoluteLayout swipeLayout = new AbsoluteLayout
            {
                IsClippedToBounds = false,
                Margin = new Thickness(0, 0, 0, 12),
                Padding = new Thickness(0)
            };
            // Bounds (0,0,1,1) with SizeProportional make this layout take its parent's full width
            // and height.
            AbsoluteLayout.SetLayoutBounds(swipeLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(swipeLayout, AbsoluteLayoutFlags.SizeProportional);

            Grid receiptGrid = new Grid
            {
                IsClippedToBounds = false,
                WidthRequest = 120,
                MinimumWidthRequest = 120,
                Margin = new Thickness(0),
                Padding = new Thickness(5)
            };
            // X is proportional, so 1 places the panel's right edge on the parent's right edge.
            // Height 1 is proportional (full height), while the width stays an absolute 120.
            AbsoluteLayout.SetLayoutBounds(receiptGrid, new Rectangle(1, 0, 120, 1));
            AbsoluteLayout.SetLayoutFlags(receiptGrid, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            receiptGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            receiptGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            receiptGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            TapGestureRecognizer sendReceiptTap = new TapGestureRecognizer();
            // The command is read from the page itself (source: this). The "." binding on the next
            // line passes the recognizer's inherited binding context, the item this view is bound
            // to.
            sendReceiptTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("sendReceiptCommand", source: this));
            sendReceiptTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            receiptGrid.GestureRecognizers.Add(sendReceiptTap);

            object iconFontFamily;
            // Page resources are searched first, then application resources. If neither holds a
            // string under this key, the `as string` cast yields null and the label keeps its
            // default font.
            if (!Resources.TryGetValue("fa-solid", out iconFontFamily))
            {
                Application.Current.Resources.TryGetValue("fa-solid", out iconFontFamily);
            }

            Label iconLabel = new Label
            {
                InputTransparent = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 120,
                MinimumWidthRequest = 120,
                FontFamily = iconFontFamily as string,
                FontSize = 30,
                Text = "\uF543"
            };
            Grid.SetRow(iconLabel, 0);
            iconLabel.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
            receiptGrid.Children.Add(iconLabel);

            LocalizationExtension sendReceiptText = new LocalizationExtension();
            sendReceiptText.text = "SendReceipt";

            Label captionLabel = new Label
            {
                InputTransparent = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 120,
                MinimumWidthRequest = 120,
                MaxLines = 3
            };
            Grid.SetRow(captionLabel, 1);
            captionLabel.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
            // The markup extension is resolved directly with a null service provider, and the
            // result is cast to string.
            captionLabel.Text = (string)((IMarkupExtension)sendReceiptText).ProvideValue(null);
            receiptGrid.Children.Add(captionLabel);

            swipeLayout.Children.Add(receiptGrid);
            return swipeLayout;
        }
    }
}
