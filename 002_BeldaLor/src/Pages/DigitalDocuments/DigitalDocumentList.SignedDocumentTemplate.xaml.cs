/*
 * Builds, in code, the visual tree for one signed-document row: an SfExpander whose header shows
 * the bound document type beside two chevron glyphs, and whose body shows a localized "signed on"
 * caption, the bound signing date run through a converter, and a view button. Each call to
 * LoadDataTemplate creates fresh controls, and the expander and button events go to handlers on
 * the enclosing page. The header labels are registered in a name scope owned by the expander, so
 * they can be found by name within that item. Resources are looked up on the page first, then on
 * the application.
 */
using BeldaLor.Helpers;
using Syncfusion.XForms.Expander;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.DigitalDocuments
{
    public partial class DigitalDocumentList : ContentPageBase
    {
        private sealed partial class SignedExpanderItemTemplate
        {
            /// <summary>
            /// Shared by the header title, the caption and the date so the three texts match.
            /// </summary>
            private static readonly Color DefaultTextColor = Color.FromHex("#525252");

            /// <summary>
            /// Builds and returns a complete new expander on every call, so no control is shared
            /// between rows; the return type is object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var expander = new SfExpander();
                var headerGrid = new Grid();
                var lblAssinado = new Label();
                var lblChevronAssinado = new Label();
                var lblChevronupAssina = new Label();
                var contentGrid = new Grid();
                var lblSignedOnCaption = new Label();
                var lblSignedOnDate = new Label();
                var viewButton = new Button();

                // A separate scope per expander keeps the same three names from colliding across
                // rows, since registering a name twice in one scope throws.
                var nameScope = new NameScope();
                NameScope.SetNameScope(expander, nameScope);
                RegisterName(nameScope, "lblAssinado", lblAssinado);
                RegisterName(nameScope, "lblChevronAssinado", lblChevronAssinado);
                RegisterName(nameScope, "lblChevronupAssina", lblChevronupAssina);

                expander.Margin = new Thickness(16, 0);
                expander.IconColor = (Color)FindResource("PrimaryColor");
                // The built-in expander icon is hidden; the chevron labels below take its place,
                // so IconColor has no visible effect while this stays None.
                expander.HeaderIconPosition = IconPosition.None;
                // Only expansion is wired here; nothing in this method reacts to collapsing.
                expander.Expanded += root.SfExpander_ExpandedAssinado;
                AutomationProperties.SetIsInAccessibleTree(expander, false);

                // Column 0 takes all remaining width for the title; column 1 is a fixed 30 units
                // for the chevrons.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                lblAssinado.HeightRequest = (double)FindResource("defaultListViewItemHeight");
                lblAssinado.VerticalOptions = LayoutOptions.FillAndExpand;
                lblAssinado.HorizontalOptions = LayoutOptions.FillAndExpand;
                lblAssinado.VerticalTextAlignment = TextAlignment.Center;
                lblAssinado.FontSize = 16;
                lblAssinado.TextColor = DefaultTextColor;
                // The indexer path reads the value by key from the item's binding context rather
                // than from a named property.
                lblAssinado.SetBinding(Label.TextProperty, "[TDU_D1sTipoDocumento]");
                headerGrid.Children.Add(lblAssinado);

                // Both chevrons sit in column 1 on top of each other; the down glyph starts
                // visible and the up glyph hidden, so at most one shows until their visibility is
                // changed elsewhere.
                Grid.SetColumn(lblChevronAssinado, 1);
                lblChevronAssinado.Text = "\uF078";
                lblChevronAssinado.Margin = new Thickness(0, 0, 0, 0);
                // The resource is an OnPlatform<string>; casting to it first lets its implicit
                // conversion pick the current platform's value, while a direct cast of the object
                // to string would throw.
                lblChevronAssinado.FontFamily = (string)(OnPlatform<string>)FindResource("fa-solid");
                lblChevronAssinado.VerticalTextAlignment = TextAlignment.Center;
                lblChevronAssinado.HorizontalTextAlignment = TextAlignment.Start;
                lblChevronAssinado.HorizontalOptions = LayoutOptions.Start;
                lblChevronAssinado.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblChevronAssinado.TextColor = (Color)FindResource("PrimaryColor");
                lblChevronAssinado.FontSize = 20;
                AutomationProperties.SetIsInAccessibleTree(lblChevronAssinado, false);
                headerGrid.Children.Add(lblChevronAssinado);

                Grid.SetColumn(lblChevronupAssina, 1);
                lblChevronupAssina.Text = "\uF077";
                lblChevronupAssina.Margin = new Thickness(0, 0, 0, 0);
                lblChevronupAssina.IsVisible = false;
                lblChevronupAssina.FontFamily = (string)(OnPlatform<string>)FindResource("fa-solid");
                lblChevronupAssina.VerticalTextAlignment = TextAlignment.Center;
                lblChevronupAssina.HorizontalTextAlignment = TextAlignment.Center;
                lblChevronupAssina.HorizontalOptions = LayoutOptions.Start;
                lblChevronupAssina.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblChevronupAssina.TextColor = (Color)FindResource("PrimaryColor");
                lblChevronupAssina.FontSize = 20;
                AutomationProperties.SetIsInAccessibleTree(lblChevronupAssina, false);
                headerGrid.Children.Add(lblChevronupAssina);

                expander.Header = headerGrid;

                // One row with three columns: the caption and button size to their content and the
                // date takes the width between them.
                contentGrid.HeightRequest = (double)FindResource("defaultListViewItemHeight");
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                Grid.SetRow(lblSignedOnCaption, 0);
                Grid.SetColumn(lblSignedOnCaption, 0);
                lblSignedOnCaption.Margin = new Thickness(0, 0);
                lblSignedOnCaption.VerticalOptions = LayoutOptions.Start;
                lblSignedOnCaption.HorizontalOptions = LayoutOptions.StartAndExpand;
                lblSignedOnCaption.HeightRequest = (double)FindResource("defaultListViewItemHeight");
                lblSignedOnCaption.HorizontalTextAlignment = TextAlignment.Start;
                lblSignedOnCaption.VerticalTextAlignment = TextAlignment.Start;
                lblSignedOnCaption.FontSize = 16;
                lblSignedOnCaption.TextColor = DefaultTextColor;
                lblSignedOnCaption.Text = Localize("SignedOn");
                contentGrid.Children.Add(lblSignedOnCaption);

                Grid.SetRow(lblSignedOnDate, 0);
                Grid.SetColumn(lblSignedOnDate, 1);
                lblSignedOnDate.Margin = new Thickness(5, 0);
                lblSignedOnDate.VerticalOptions = LayoutOptions.Start;
                lblSignedOnDate.HorizontalOptions = LayoutOptions.StartAndExpand;
                lblSignedOnDate.HeightRequest = (double)FindResource("defaultListViewItemHeight");
                lblSignedOnDate.HorizontalTextAlignment = TextAlignment.Start;
                lblSignedOnDate.VerticalTextAlignment = TextAlignment.Start;
                lblSignedOnDate.FontFamily = (string)(OnPlatform<string>)FindResource("open-sans-regular");
                lblSignedOnDate.FontSize = 16;
                lblSignedOnDate.TextColor = DefaultTextColor;
                // The raw date value is formatted by the page or application "dateConverter" with
                // "date" as its parameter.
                lblSignedOnDate.SetBinding(Label.TextProperty, new Binding("[CCH_DtdStatusDocAssinado]",
                    converter: (IValueConverter)FindResource("dateConverter"),
                    converterParameter: "date"));
                contentGrid.Children.Add(lblSignedOnDate);

                Grid.SetRow(viewButton, 0);
                Grid.SetColumn(viewButton, 2);
                viewButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                viewButton.VerticalOptions = LayoutOptions.Center;
                viewButton.WidthRequest = 90;
                viewButton.HeightRequest = 40;
                viewButton.Style = (Style)FindResource("SimpleButton");
                viewButton.Text = Localize("View");
                // The handler receives this button as sender; the button inherits the row's
                // binding context from the expander.
                viewButton.Clicked += root.viewButon_Clicked;
                contentGrid.Children.Add(viewButton);

                expander.Content = contentGrid;
                return expander;
            }

            /// <summary>
            /// Registers the element under its name and also uses that name as StyleId unless a
            /// StyleId was already set.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Creates the localization markup extension directly, sets the key and asks it for its
            /// value with no service provider, casting the result to string.
            /// </summary>
            private static string Localize(string key)
            {
                var extension = new LocalizationExtension();
                extension.text = key;
                return (string)((IMarkupExtension)extension).ProvideValue(null);
            }

            /// <summary>
            /// Checks only the page's own dictionary, then the application's; if the key is in
            /// neither, the application indexer throws, and callers' casts throw if the stored type
            /// differs.
            /// </summary>
            private object FindResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
