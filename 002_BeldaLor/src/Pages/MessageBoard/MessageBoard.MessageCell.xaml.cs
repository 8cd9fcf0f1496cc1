/*
 * Builds the message board's list cell in code rather than XAML: a shadowed card that stacks a
 * picture, a header, and a body whose footer holds a date and a "read more" label. Every value
 * shown comes from bindings on indexer paths such as "[dssMuralAviso]", so each row's binding
 * context must expose a string-keyed indexer. Fonts, colours and converters are fetched through
 * GetStaticResource once, when the cell is built. The two text colours set with SetDynamicResource
 * are the exception and keep following later changes to their resource. CreateMessageCell returns
 * a fresh, unconnected cell on each call.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.CustomUIComponents.Shadow;

namespace BeldaLor.Pages.MessageBoard
{
    public partial class MessageBoard : ContentPageBase
    {
        /// <summary>
        /// Looks in the page's own dictionary first and falls back to the application dictionary,
        /// so a page-level entry overrides an app-wide entry with the same key. A key missing from
        /// both makes the application dictionary's indexer throw, and callers cast the result
        /// directly, so a resource of the wrong type fails with an invalid cast.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            // Reached when the page has no dictionary or lacks the key.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Every child is created here per call and wired only through bindings, so the cell shows
        /// nothing useful until a row's binding context is assigned.
        /// </summary>
        private ViewCell CreateMessageCell()
        {
            var cell = new ViewCell();

            var card = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 10),
                Margin = new Thickness(0, 0, 0, 12),
                Spacing = 10,
                BackgroundColor = (Color)GetStaticResource("ItemBackgroundColor"),
                InputTransparent = true
            };
            // The effect is attached to the card itself, so the shadow outlines the whole card and
            // not its individual children.
            card.Effects.Add(new ShadowEffect());

            var picture = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = (Color)GetStaticResource("ScreenBackgroundColor"),
                InputTransparent = true,
                Margin = new Thickness(0),
                Aspect = Aspect.Fill
            };
            // The converter turns the bound "[dsbFoto]" value into an image source and receives
            // the resource path as its parameter. That path is handled only inside the converter.
            picture.SetBinding(Image.SourceProperty, new Binding("[dsbFoto]",
                converter: (IValueConverter)GetStaticResource("bytesToImageConverter"),
                converterParameter: "BeldaLor.Assets.Images.noPicture.png"));
            // The picture is kept out of the accessibility tree, so screen readers go straight to
            // the title and text.
            AutomationProperties.SetIsInAccessibleTree(picture, false);
            card.Children.Add(picture);

            var header = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            var receiptMarker = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("fa-solid"),
                InputTransparent = true,
                FontSize = 6,
                Text = "\uF005"
            };
            // Only the height is proportional: x = -10 and width = 10 are absolute, while height 1
            // spans the header's full height. The marker therefore sits in the 10 units just left
            // of the header, inside the card's 15-unit left padding, so it occupies 5 to 15 from
            // the card edge.
            AbsoluteLayout.SetLayoutBounds(receiptMarker, new Rectangle(-10, 0, 10, 1));
            AbsoluteLayout.SetLayoutFlags(receiptMarker, AbsoluteLayoutFlags.HeightProportional);
            // A dynamic resource lets the marker's colour follow a runtime change to
            // "PrimaryColor", unlike the colours read once through GetStaticResource.
            receiptMarker.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            // With no converter, the bound value goes straight into IsVisible, so
            // "[oplReciboLeitura]" must yield a bool for the marker to show.
            receiptMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding("[oplReciboLeitura]"));
            header.Children.Add(receiptMarker);

            var titleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 2,
                InputTransparent = true
            };
            // With SizeProportional, width 1 and height 1, the title row fills the whole header
            // from its origin. The marker placed at negative x stays outside it.
            AbsoluteLayout.SetLayoutBounds(titleRow, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(titleRow, AbsoluteLayoutFlags.SizeProportional);

            var title = new SemanticLabel
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0),
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("open-sans-semiBold"),
                InputTransparent = true,
                FontSize = 18,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            title.SetBinding(Label.TextProperty, new Binding("[dssMuralAviso]"));
            // These semantic properties describe the title to assistive technology as a
            // button-type "Card". They stand for the whole card, because the other visible parts
            // are hidden from the tree or marked separately.
            title.SetValue(SemanticLabel.SemanticHelpProperty, "Card");
            title.SetValue(SemanticLabel.SemanticTypeProperty, "Button");
            titleRow.Children.Add(title);

            var icon = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = (Color)GetStaticResource("DashboardIconColor"),
                InputTransparent = true,
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("fa-solid"),
                FontSize = 12
            };
            // The bound value is drawn in the "fa-solid" font, so it is expected to be a glyph
            // character from that font rather than readable text.
            icon.SetBinding(Label.TextProperty, new Binding("[cosIconeMural]"));
            AutomationProperties.SetIsInAccessibleTree(icon, false);
            titleRow.Children.Add(icon);

            header.Children.Add(titleRow);
            card.Children.Add(header);

            var body = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };

            var text = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0),
                FontSize = 14,
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("open-sans-light"),
                InputTransparent = true,
                MaxLines = 5,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // MaxLines 5 with tail truncation caps each card's height, leaving the full text to
            // whatever view the read-more action leads to.
            text.SetBinding(Label.TextProperty, new Binding("[dssTextoMural]"));
            AutomationProperties.SetIsInAccessibleTree(text, true);
            content.Children.Add(text);

            var footer = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Spacing = 0,
                Padding = new Thickness(0)
            };

            var date = new Label
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0),
                FontSize = 11,
                InputTransparent = true
            };
            // "dateConverter" formats "[dtdExibicaoInicio]" and receives "date" as its parameter.
            date.SetBinding(Label.TextProperty, new Binding("[dtdExibicaoInicio]",
                converter: (IValueConverter)GetStaticResource("dateConverter"),
                converterParameter: "date"));
            AutomationProperties.SetIsInAccessibleTree(date, true);
            date.SetDynamicResource(Label.TextColorProperty, "GroupTitleHeaderColor");
            date.FontFamily = (string)(OnPlatform<string>)GetStaticResource("open-sans-semiBold");
            footer.Children.Add(date);

            var readMore = new SemanticLabel
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0),
                FontSize = 11,
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("open-sans-semiBold"),
                TextColor = (Color)GetStaticResource("PrimaryColor"),
                InputTransparent = true
            };
            // The markup extension is used from code here, with its converter set to
            // "caseConverter" and parameter "u".
            var readMoreText = new LocalizationExtension
            {
                Converter = (IValueConverter)GetStaticResource("caseConverter"),
                ConverterParameter = "u",
                text = "ReadMore"
            };
            // ProvideValue is called directly with a null service provider and its result is cast
            // to string. The label text is therefore fixed when the cell is created and is not
            // bound.
            readMore.Text = (string)((IMarkupExtension)readMoreText).ProvideValue(null);
            readMore.SetValue(SemanticLabel.SemanticTypeProperty, "button");
            footer.Children.Add(readMore);

            content.Children.Add(footer);
            body.Children.Add(content);
            card.Children.Add(body);

            // Only the card becomes the cell's view, so every layout above must already be nested
            // under it by this point.
            cell.View = card;
            return cell;
        }
    }
}
