/*
 * Builds, entirely in code, the visual tree for one row of the training list: a root grid whose
 * thin left strip and a white content card hold labels bound to properties of the row's item.
 * LoadDataTemplate creates a new tree on every call, so each row gets its own controls. Converters
 * and the icon font family come from FindResource, which searches the elements in parentValues
 * before the application resources. Localize supplies the fixed captions, and a multi-binding
 * combines the card's labels into a single accessible name.
 */
using System;
using BeldaLor.Helpers;
using BeldaLor.Services;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding.Training
{
    public partial class TrainingList : ContentPageBase
    {
        private sealed partial class TrainingItemTemplate
        {
            /// <summary>
            /// Elements whose Resources FindResource searches in array order before it falls back
            /// to the application; page-level keys resolve only if this is set before
            /// LoadDataTemplate runs.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Returns the root grid: column 0 is a 3-unit colored strip, and column 1 holds the
            /// content grid where all the labels sit.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Resolved once and shared by every VisibilityOf binding in the accessible name
                // below.
                var labelVisibilityConverter = (IValueConverter)FindResource("labelVisibilityConverter");
                var textGray = Color.FromRgb(73, 80, 86);

                // The single Auto row makes the indicator strip stretch to the content card's
                // height, and the bottom margin of 15 separates consecutive rows of the list.
                var root = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 15),
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(3) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var indicator = new BoxView { WidthRequest = 3 };
                // The item's getColor value also drives the "mandatory" text and the status badge,
                // so all three show one color per item.
                indicator.SetBinding(VisualElement.BackgroundColorProperty, "getColor");
                Grid.SetRow(indicator, 0);
                Grid.SetColumn(indicator, 0);
                root.Children.Add(indicator);

                var lblObrigatorio = new Label
                {
                    StyleId = "lblObrigatorio",
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 12,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                lblObrigatorio.SetBinding(Label.TextColorProperty, "getColor");
                // The caption is localized and then passed through the caseConverter resource with
                // parameter "u", rather than taken from the item.
                lblObrigatorio.Text = Localize("Mandatory", (IValueConverter)FindResource("caseConverter"), "u");
                // The "mandatory" tag, the date, the place and the duration all bind IsVisible to
                // the same isVisible property, so one item value shows or hides them together.
                lblObrigatorio.SetBinding(VisualElement.IsVisibleProperty, "isVisible");
                Grid.SetRow(lblObrigatorio, 0);
                Grid.SetColumn(lblObrigatorio, 0);

                var lblTreinamentoNome = new Label
                {
                    StyleId = "lblTreinamentoNome",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16
                };
                lblTreinamentoNome.SetBinding(Label.TextProperty, "trainingName");
                // Row 1 of the content grid, column 0; the status badge shares this row in the
                // 80-unit column 1.
                Grid.SetRow(lblTreinamentoNome, 1);
                Grid.SetColumn(lblTreinamentoNome, 0);

                var lblCustomStatus = new Label
                {
                    StyleId = "lblCustomStatus",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    BackgroundColor = Color.Transparent
                };
                lblCustomStatus.SetBinding(Label.TextProperty, "customStatus");

                // The Frame's border and background both take getColor, so the label's white text
                // sits on a rounded badge in the item's color.
                var statusFrame = new Frame
                {
                    CornerRadius = 8,
                    Padding = new Thickness(5, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    HasShadow = false,
                    Content = lblCustomStatus
                };
                statusFrame.SetBinding(Frame.BorderColorProperty, "getColor");
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, "getColor");
                Grid.SetRow(statusFrame, 1);
                Grid.SetColumn(statusFrame, 1);

                // This icon label sits in front of the date text and uses the "fa-solid" font
                // resource, which is cast through OnPlatform<string> to obtain the family name.
                var lblDataTreinamentoss = new Label
                {
                    StyleId = "lblDataTreinamentoss",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 0, 0, 0),
                    FontSize = 14,
                    FontFamily = (string)(OnPlatform<string>)FindResource("fa-solid"),
                    Text = "\uf017"
                };
                lblDataTreinamentoss.SetBinding(VisualElement.IsVisibleProperty, "isVisible");

                var lblDataTreinamento = new Label
                {
                    StyleId = "lblDataTreinamento",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    FontSize = 14
                };
                lblDataTreinamento.SetBinding(VisualElement.IsVisibleProperty, "isVisible");
                lblDataTreinamento.SetBinding(Label.TextProperty, "startDateTrainingFormated");

                // Row 2 puts the icon and the formatted start date side by side; the icon label is
                // not part of the accessible name built below.
                var dateStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    IsVisible = true,
                    Children = { lblDataTreinamentoss, lblDataTreinamento }
                };
                Grid.SetRow(dateStack, 2);
                Grid.SetColumn(dateStack, 0);
                Grid.SetRowSpan(dateStack, 1);

                // The description is rendered as HTML and truncated after three lines, so long
                // descriptions keep the card height bounded.
                var description = new Label
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 16,
                    TextColor = textGray,
                    Margin = new Thickness(5, 0, 0, 0),
                    MaxLines = 3,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextType = TextType.Html
                };
                // Spanning both columns gives row 3 the full card width, including the 80-unit
                // column used by the badge and duration.
                Grid.SetColumnSpan(description, 2);
                description.SetBinding(Label.TextProperty, "trainingDescription");
                Grid.SetRow(description, 3);
                Grid.SetColumn(description, 0);

                // The "Place" caption goes above the bound dssLocal value in row 4, column 0, and
                // the duration pair mirrors it in column 1.
                var lblLocal = new Label
                {
                    StyleId = "lblLocal",
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 14,
                    TextColor = textGray,
                    Margin = new Thickness(5, 0, 0, 0),
                    Text = Localize("Place")
                };
                lblLocal.SetBinding(VisualElement.IsVisibleProperty, "isVisible");

                var lblDssLocal = new Label
                {
                    StyleId = "lblDssLocal",
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 14,
                    Margin = new Thickness(5, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold
                };
                lblDssLocal.SetBinding(VisualElement.IsVisibleProperty, "isVisible");
                lblDssLocal.SetBinding(Label.TextProperty, "dssLocal");

                var placeStack = new StackLayout
                {
                    Spacing = 0,
                    Children = { lblLocal, lblDssLocal }
                };
                Grid.SetRow(placeStack, 4);
                Grid.SetColumn(placeStack, 0);

                // End alignment keeps the duration caption and value flush right inside the narrow
                // second column.
                var lblDuracao = new Label
                {
                    StyleId = "lblDuracao",
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0),
                    TextColor = textGray,
                    FontSize = 14,
                    Text = Localize("Duration")
                };
                lblDuracao.SetBinding(VisualElement.IsVisibleProperty, "isVisible");

                var lblQtnDuracao = new Label
                {
                    StyleId = "lblQtnDuracao",
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5, 0, 0, 0),
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold
                };
                lblQtnDuracao.SetBinding(VisualElement.IsVisibleProperty, "isVisible");
                lblQtnDuracao.SetBinding(Label.TextProperty, "duration");

                var durationStack = new StackLayout
                {
                    Spacing = 0,
                    Children = { lblDuracao, lblQtnDuracao }
                };
                Grid.SetRow(durationStack, 4);
                Grid.SetColumn(durationStack, 1);

                // There are five Auto rows: 0 the mandatory tag, 1 name and badge, 2 date, 3
                // description, 4 place and duration. Column 1 is fixed at 80 units and column 0
                // takes the rest.
                var content = new Grid
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(5, 15, 15, 15),
                    RowSpacing = 6,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(80) }
                    }
                };
                Grid.SetRow(content, 0);
                Grid.SetColumn(content, 1);
                // Making the card itself an accessibility element is what lets it carry the help
                // text and composed name set below.
                AutomationProperties.SetIsInAccessibleTree(content, true);
                // Help text comes from the "Helptextdouble" indexer entry of the shared
                // TranslationModel instance, not from the row's item, and is prefixed by the fixed
                // format string.
                content.SetBinding(AutomationProperties.HelpTextProperty,
                    new Binding("[Helptextdouble]", stringFormat: "Botão: {0}", source: TranslationModel.instance));

                // Eight values, each preceded by a space, in this order: mandatory tag, name,
                // status, date, place caption, place, duration caption, duration. The icon label
                // and the description are not included.
                var accessibleName = new MultiBinding { StringFormat = " {0} {1} {2} {3} {4} {5} {6} {7}" };
                // For labels that can be hidden, the value passed is IsVisible run through the
                // converter with the label itself as the parameter, so the converter has access to
                // that label when it produces the text.
                accessibleName.Bindings.Add(VisibilityOf(lblObrigatorio, labelVisibilityConverter));
                accessibleName.Bindings.Add(new Binding("Text", source: lblTreinamentoNome));
                accessibleName.Bindings.Add(new Binding("Text", source: lblCustomStatus));
                accessibleName.Bindings.Add(VisibilityOf(lblDataTreinamento, labelVisibilityConverter));
                accessibleName.Bindings.Add(VisibilityOf(lblLocal, labelVisibilityConverter));
                accessibleName.Bindings.Add(VisibilityOf(lblDssLocal, labelVisibilityConverter));
                accessibleName.Bindings.Add(VisibilityOf(lblDuracao, labelVisibilityConverter));
                accessibleName.Bindings.Add(VisibilityOf(lblQtnDuracao, labelVisibilityConverter));
                content.SetBinding(AutomationProperties.NameProperty, accessibleName);

                // The children are added only after all their bindings and grid positions are set;
                // their placement comes from the attached Row/Column values, not from this order.
                content.Children.Add(lblObrigatorio);
                content.Children.Add(lblTreinamentoNome);
                content.Children.Add(statusFrame);
                content.Children.Add(dateStack);
                content.Children.Add(description);
                content.Children.Add(placeStack);
                content.Children.Add(durationStack);

                root.Children.Add(content);
                return root;
            }

            /// <summary>
            /// Builds a binding on the label's own IsVisible, using that same label as both the
            /// source and the converter parameter.
            /// </summary>
            private static Binding VisibilityOf(Label label, IValueConverter converter)
            {
                return new Binding("IsVisible", converter: converter, converterParameter: label, source: label);
            }

            /// <summary>
            /// Reuses the markup extension outside XAML: it calls ProvideValue with a null service
            /// provider and casts the result to string.
            /// </summary>
            private static string Localize(string text, IValueConverter converter = null, string converterParameter = null)
            {
                var extension = new LocalizationExtension();
                // Without a converter, Converter and ConverterParameter keep the extension's
                // defaults, as for "Place" and "Duration".
                if (converter != null)
                {
                    extension.Converter = converter;
                    extension.ConverterParameter = converterParameter;
                }
                extension.text = text;
                return (string)((IMarkupExtension)extension).ProvideValue(null);
            }

            /// <summary>
            /// Returns the first match for key, or null when neither a parent element nor the
            /// application defines it; callers cast the result directly.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have no Resources, are
                        // skipped, and the first parent in array order that defines the key wins.
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }
                // Application resources are only the fallback, so a page-level entry with the same
                // key takes precedence.
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }
                return null;
            }
        }
    }
}
