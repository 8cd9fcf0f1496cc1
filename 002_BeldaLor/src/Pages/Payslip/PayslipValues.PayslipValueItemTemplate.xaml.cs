/*
 * Builds in code the view for one row of the payslip values list. The row has a value line with a
 * description and a formatted amount, and a collapsible details panel with an id and a quantity.
 * LoadDataTemplate finds the owning page in parentValues and fetches a font and a converter
 * through FindResource, which checks page resources before application resources. Every label
 * binds to the list item that becomes the row's binding context, and the panel's visibility
 * follows that item's detailsVisible. Localize turns the fixed header keys into text once, when
 * the row is built.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        private sealed partial class PayslipValueItemTemplate
        {
            /// <summary>
            /// Searched for the owning page; it must be set before LoadDataTemplate runs, because a
            /// null array makes the OfType call throw.
            /// </summary>
            internal object[] parentValues;
            internal PayslipValues root;

            internal object LoadDataTemplate()
            {
                // Null when no PayslipValues is among parentValues; FindResource then skips the
                // page and reads only application resources.
                var pagPayslip = parentValues.OfType<PayslipValues>().FirstOrDefault();

                var container = new StackLayout
                {
                    Padding = new Thickness(0)
                };

                var gridAccordionoContainer = new Grid();
                // Each call creates a fresh name scope on its own container, so every row
                // registers its own gridAccordionoContainer and the same name never collides
                // across rows.
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(container, nameScope);
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("gridAccordionoContainer", gridAccordionoContainer);
                // Copies the registered name onto StyleId unless one is already assigned, keeping
                // an existing value intact.
                if (gridAccordionoContainer.StyleId == null)
                {
                    gridAccordionoContainer.StyleId = "gridAccordionoContainer";
                }

                // The row's binding context is the list item inherited from the list view, so every
                // binding below ("description", "value", "detailsVisible" and the rest) resolves
                // against that item; changing this source changes what every row shows.
                container.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
                // Row opacity comes from the item, so the item can dim a row without rebuilding
                // it.
                container.SetBinding(VisualElement.OpacityProperty, new Binding("opacity"));
                container.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)true);
                // Screen readers announce the item's itemTemplatePayslipValue text for the whole
                // row.
                container.SetBinding(AutomationProperties.NameProperty, new Binding("itemTemplatePayslipValue"));

                // Both keys must resolve to these types; a resource of another type makes the cast
                // throw.
                var semiBoldFont = (OnPlatform<string>)FindResource(pagPayslip, "open-sans-semiBold");
                var floatConverter = (IValueConverter)FindResource(pagPayslip, "floatConverter");

                // Value row
                var valueGrid = new Grid
                {
                    Padding = new Thickness(15, 10)
                };
                // The description takes whatever width remains after the fixed 80-unit value
                // column; on a 360-wide row with 15 padding each side, 330 remains, so the
                // description gets 250.
                valueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                valueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                valueGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var descriptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.FromRgb(112, 112, 112),
                    FontFamily = semiBoldFont
                };
                Grid.SetColumn(descriptionLabel, 0);
                Grid.SetRow(descriptionLabel, 0);
                // Long descriptions wrap within the star column rather than pushing the amount out
                // of its 80-unit column.
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("description"));
                valueGrid.Children.Add(descriptionLabel);

                var valueLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    FontFamily = semiBoldFont
                };
                Grid.SetColumn(valueLabel, 1);
                Grid.SetRow(valueLabel, 0);
                valueLabel.SetBinding(Label.TextColorProperty, new Binding("textColor"));
                // The same converter and parameter format qty on the details panel, so both
                // numbers display alike.
                valueLabel.SetBinding(Label.TextProperty, new Binding("value", converter: floatConverter, converterParameter: "2"));
                valueGrid.Children.Add(valueLabel);

                container.Children.Add(valueGrid);

                // Details panel
                gridAccordionoContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("detailsVisible"));
                gridAccordionoContainer.Padding = new Thickness(15, 10);
                gridAccordionoContainer.BackgroundColor = Color.FromRgb(241, 241, 241);
                gridAccordionoContainer.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)true);
                // The panel's accessible name comes from detailsSelected, separate from the row
                // name bound on the container.
                gridAccordionoContainer.SetBinding(AutomationProperties.NameProperty, new Binding("detailsSelected"));
                // Two equal columns and two auto rows lay out headers on top and their values
                // below, id on the left and quantity on the right.
                gridAccordionoContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridAccordionoContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridAccordionoContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                gridAccordionoContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var idHeaderLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = Localize("PayslipIdHeader")
                };
                Grid.SetColumn(idHeaderLabel, 0);
                Grid.SetRow(idHeaderLabel, 0);
                gridAccordionoContainer.Children.Add(idHeaderLabel);

                var qtyHeaderLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    Text = Localize("PayslipQtdHeader")
                };
                Grid.SetColumn(qtyHeaderLabel, 1);
                Grid.SetRow(qtyHeaderLabel, 0);
                gridAccordionoContainer.Children.Add(qtyHeaderLabel);

                var idLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontFamily = semiBoldFont,
                    TextColor = Color.FromRgb(105, 105, 105)
                };
                Grid.SetColumn(idLabel, 0);
                Grid.SetRow(idLabel, 1);
                idLabel.SetBinding(Label.TextProperty, new Binding("id"));
                gridAccordionoContainer.Children.Add(idLabel);

                var qtyLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    FontFamily = semiBoldFont,
                    TextColor = Color.FromRgb(105, 105, 105)
                };
                Grid.SetColumn(qtyLabel, 1);
                Grid.SetRow(qtyLabel, 1);
                // OneWay makes the label follow changes to qty without ever writing back to the
                // item.
                qtyLabel.SetBinding(Label.TextProperty, new Binding("qty", BindingMode.OneWay, floatConverter, "2"));
                gridAccordionoContainer.Children.Add(qtyLabel);

                container.Children.Add(gridAccordionoContainer);

                // The caller receives the finished tree; nothing here keeps a reference to it.
                return container;
            }

            /// <summary>
            /// Wraps the localization markup extension so headers can be translated from code, with
            /// no XAML involved.
            /// </summary>
            private static string Localize(string key)
            {
                var extension = new LocalizationExtension { text = key };
                // ProvideValue gets no service provider, so this works only while the extension
                // resolves the key without one.
                return (string)((IMarkupExtension)extension).ProvideValue(null);
            }

            /// <summary>
            /// The page's own dictionary wins over the application's; if both define
            /// floatConverter, the page's one is used. Returns null when neither has the key or
            /// owner is null.
            /// </summary>
            private static object FindResource(VisualElement owner, string key)
            {
                if (owner != null && owner.Resources != null && owner.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                // The null-conditional guards against running with no current application, and in
                // that case the method falls through to null.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }
                return null;
            }
        }
    }
}
