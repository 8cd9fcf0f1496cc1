using System.Linq;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        #region Payslip values template
        private sealed partial class TotalsTemplate
        {
            internal object[] parentValues;
            internal PayslipValues root;

            internal object LoadDataTemplate()
            {
                // Builds the payslip page content: the three total rows, a row linking to special
                // funds, the collapsible calculation-bases list, and the save and share buttons.
                // Children are added in this order, which is the order they appear from top to
                // bottom.
                var layout = new StackLayout { Spacing = 0 };
                // The layout has its own name scope so the names registered below can be found
                // from this tree.
                Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(layout, nameScope);

                #region Total earnings
                var layTotalEarnings = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 42,
                    Padding = new Thickness(15, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };
                // Each total row is exposed to accessibility as a single element whose name comes
                // from the model, so screen readers announce one combined label for the row.
                AutomationProperties.SetIsInAccessibleTree(layTotalEarnings, true);
                layTotalEarnings.SetBinding(AutomationProperties.NameProperty, new Binding("payslipTotalEarningsLabel"));

                layTotalEarnings.Children.Add(new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = Translate("PayslipTotalEarnings")
                });

                var lblTotalEarnings = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.FromRgb(84, 117, 26),
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold")
                };
                // The label's BindingContext is rebound to currentSelectedDate, so totalEarnings
                // is read from that object rather than from the page model. If currentSelectedDate
                // is null the label shows nothing. The converter parameter "2" is passed to
                // floatConverter, for example as the number of decimals.
                lblTotalEarnings.SetBinding(BindableObject.BindingContextProperty, new Binding("currentSelectedDate"));
                lblTotalEarnings.SetBinding(Label.TextProperty, new Binding("totalEarnings", BindingMode.OneWay, (IValueConverter)FindResource("floatConverter"), "2"));
                layTotalEarnings.Children.Add(lblTotalEarnings);

                layout.Children.Add(layTotalEarnings);
                #endregion

                #region Total discounts
                var layTotalDiscounts = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 42,
                    Padding = new Thickness(15, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };
                AutomationProperties.SetIsInAccessibleTree(layTotalDiscounts, true);
                layTotalDiscounts.SetBinding(AutomationProperties.NameProperty, new Binding("payslipTotalDiscountsLabel"));

                layTotalDiscounts.Children.Add(new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = Translate("PayslipTotalDiscounts")
                });

                var lblTotalDiscounts = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.FromRgb(180, 77, 70),
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold")
                };
                // Like the earnings row, this label reads totalDiscounts from currentSelectedDate,
                // not from the page model.
                lblTotalDiscounts.SetBinding(BindableObject.BindingContextProperty, new Binding("currentSelectedDate"));
                lblTotalDiscounts.SetBinding(Label.TextProperty, new Binding("totalDiscounts", BindingMode.OneWay, (IValueConverter)FindResource("floatConverter"), "2"));
                layTotalDiscounts.Children.Add(lblTotalDiscounts);

                layout.Children.Add(layTotalDiscounts);
                #endregion

                #region Net total
                var layNetTotal = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 42,
                    Padding = new Thickness(15, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgb(230, 230, 230)
                };
                AutomationProperties.SetIsInAccessibleTree(layNetTotal, true);
                layNetTotal.SetBinding(AutomationProperties.NameProperty, new Binding("payslipNetTotalLabel"));

                layNetTotal.Children.Add(new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold"),
                    TextColor = Color.FromRgb(82, 82, 82),
                    Text = Translate("PayslipNetTotal")
                });

                var lblNetTotal = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold"),
                    TextColor = Color.FromRgb(84, 117, 26)
                };
                // netAmount comes from currentSelectedDate as well. It is bound as its own value
                // and is not computed here from the two totals above.
                lblNetTotal.SetBinding(BindableObject.BindingContextProperty, new Binding("currentSelectedDate"));
                lblNetTotal.SetBinding(Label.TextProperty, new Binding("netAmount", BindingMode.OneWay, (IValueConverter)FindResource("floatConverter"), "2"));
                layNetTotal.Children.Add(lblNetTotal);

                layout.Children.Add(layNetTotal);
                #endregion

                #region Special funds
                var laySpecialFunds = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 42,
                    Padding = new Thickness(15, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgb(240, 240, 240)
                };
                AutomationProperties.SetIsInAccessibleTree(laySpecialFunds, true);
                laySpecialFunds.SetValue(AutomationProperties.HelpTextProperty, Translate("Helptextdouble"));
                // The accessible name is the translated "special funds" text followed by the
                // "button" semantic label. The format string begins with a space, so the announced
                // name starts with one.
                laySpecialFunds.SetBinding(AutomationProperties.NameProperty, new MultiBinding
                {
                    StringFormat = " {0} {1}",
                    Bindings =
                    {
                        new Binding("[SpecialFounds]", source: TranslationModel.instance),
                        new Binding("[SemanticLabelButton]", source: TranslationModel.instance)
                    }
                });

                // Tapping anywhere on the row calls the page's btnSpecialFunds handler.
                var specialFundsTap = new TapGestureRecognizer();
                specialFundsTap.Tapped += root.btnSpecialFunds;
                laySpecialFunds.GestureRecognizers.Add(specialFundsTap);

                laySpecialFunds.Children.Add(new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold"),
                    TextColor = Color.FromRgb(82, 82, 82),
                    Text = Translate("SpecialFounds")
                });

                var lblSpecialFundsArrow = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontFamily = (OnPlatform<string>)FindResource("fa-solid"),
                    FontSize = 20,
                    TextColor = (Color)FindResource("PrimaryColor"),
                    Text = "\uF054"
                };
                // The arrow glyph is removed from the accessibility tree so that screen readers
                // announce only the row's name and help text.
                AutomationProperties.SetIsInAccessibleTree(lblSpecialFundsArrow, false);
                laySpecialFunds.Children.Add(lblSpecialFundsArrow);

                layout.Children.Add(laySpecialFunds);
                #endregion

                #region Calculation bases
                var layTaxBases = new StackLayout
                {
                    Margin = new Thickness(0, 20),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The name is registered in this layout's own scope so that page code using the
                // same name, such as layTaxBases, can find this instance. StyleId is filled only
                // when it is unset, so a value assigned earlier is kept.
                nameScope.RegisterName("layTaxBases", layTaxBases);
                if (layTaxBases.StyleId == null)
                    layTaxBases.StyleId = "layTaxBases";

                var layCalculationsBasesBar = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 30,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(15, 0),
                    BackgroundColor = Color.FromRgb(117, 117, 117)
                };
                nameScope.RegisterName("layCalculationsBasesBar", layCalculationsBasesBar);
                if (layCalculationsBasesBar.StyleId == null)
                    layCalculationsBasesBar.StyleId = "layCalculationsBasesBar";
                AutomationProperties.SetIsInAccessibleTree(layCalculationsBasesBar, true);
                layCalculationsBasesBar.SetBinding(AutomationProperties.NameProperty, new Binding("calculationBasesTitleStatus"));

                // The whole bar acts as the expand and collapse control for the list below it.
                var calculationBasesTap = new TapGestureRecognizer();
                calculationBasesTap.Tapped += root.layCalculationsBasesBar_Tapped;
                layCalculationsBasesBar.GestureRecognizers.Add(calculationBasesTap);

                var lblCalculationBases = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    Text = Translate("CalculationBases"),
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold")
                };
                // The bar's children are hidden from accessibility. The bar itself carries the
                // spoken name, taken from calculationBasesTitleStatus.
                AutomationProperties.SetIsInAccessibleTree(lblCalculationBases, false);
                layCalculationsBasesBar.Children.Add(lblCalculationBases);

                var lblBasesValuesBtn = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = (OnPlatform<string>)FindResource("fa-solid"),
                    TextColor = Color.White,
                    Text = "\uF078"
                };
                nameScope.RegisterName("lblBasesValuesBtn", lblBasesValuesBtn);
                if (lblBasesValuesBtn.StyleId == null)
                    lblBasesValuesBtn.StyleId = "lblBasesValuesBtn";
                AutomationProperties.SetIsInAccessibleTree(lblBasesValuesBtn, false);
                layCalculationsBasesBar.Children.Add(lblBasesValuesBtn);

                layTaxBases.Children.Add(layCalculationsBasesBar);

                // The list starts hidden with a fixed height of 304. Code elsewhere shows it or
                // sets its visible height. Multiple items can be selected at once.
                var taxBasesList = new Syncfusion.ListView.XForms.SfListView
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0),
                    ItemSpacing = new Thickness(0, 0, 0, 1),
                    HeightRequest = 304,
                    ItemSize = 75,
                    IsVisible = false,
                    SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple
                };
                // The code-behind uses lstPayslipTaxBases to collapse the list, so this name has
                // to stay the same as the one the page refers to.
                nameScope.RegisterName("lstPayslipTaxBases", taxBasesList);
                if (taxBasesList.StyleId == null)
                    taxBasesList.StyleId = "lstPayslipTaxBases";
                taxBasesList.SetBinding(Syncfusion.ListView.XForms.SfListView.ItemsSourceProperty, new Binding("payslipTaxBases", BindingMode.OneWay));

                var taxBasisItemTemplate = new TaxBasisItemTemplate { root = root };
                var itemTemplate = new DataTemplate(taxBasisItemTemplate.LoadDataTemplate);
                // The child template searches its resources starting with the item template, then
                // the list, then the calculation-bases block, then this layout, and only after
                // those the ancestors this template was given. Keep this order if the nesting
                // changes, or lookups will resolve to a different dictionary.
                taxBasisItemTemplate.parentValues = new object[] { itemTemplate, taxBasesList, layTaxBases, layout }.Concat(parentValues).ToArray();
                taxBasesList.ItemTemplate = itemTemplate;

                layTaxBases.Children.Add(taxBasesList);

                layout.Children.Add(layTaxBases);
                #endregion

                #region Buttons
                var layBottom = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var grdButtons = new Grid
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(15, 0),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var btnSave = new Button
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = (Style)FindResource("SimpleButton"),
                    CornerRadius = 4,
                    HeightRequest = 52,
                    FontSize = 17,
                    Text = Translate("Save"),
                    TextColor = (Color)FindResource("PrimaryColor")
                };
                // Column and span are bound so the model can place each button. For example, when
                // the share button is hidden, the save button can take column 0 with span 2 and
                // fill the row.
                btnSave.SetBinding(Grid.ColumnProperty, new Binding("saveButtonCol"));
                btnSave.SetBinding(Grid.ColumnSpanProperty, new Binding("saveButtonColSpan"));
                Grid.SetRow(btnSave, 0);
                btnSave.SetBinding(VisualElement.IsVisibleProperty, new Binding("saveButtonVisible"));
                btnSave.Clicked += root.btnSave_Clicked;
                grdButtons.Children.Add(btnSave);

                var btnShare = new Button
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = (Style)FindResource("SimpleButton"),
                    CornerRadius = 4,
                    HeightRequest = 52,
                    FontSize = 17,
                    Text = Translate("Share"),
                    TextColor = (Color)FindResource("PrimaryColor")
                };
                btnShare.SetBinding(Grid.ColumnProperty, new Binding("shareButtonCol"));
                btnShare.SetBinding(Grid.ColumnSpanProperty, new Binding("shareButtonColSpan"));
                Grid.SetRow(btnShare, 0);
                btnShare.SetBinding(VisualElement.IsVisibleProperty, new Binding("shareButtonVisible"));
                btnShare.Clicked += root.btnShare_Clicked;
                grdButtons.Children.Add(btnShare);

                layBottom.Children.Add(grdButtons);

                // This transparent spacer takes its height from listViewBottomHeight, which keeps
                // the buttons clear of whatever overlaps the bottom of the view.
                layBottom.Children.Add(new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = (double)FindResource("listViewBottomHeight"),
                    BackgroundColor = Color.Transparent
                });

                layout.Children.Add(layBottom);
                #endregion

                return layout;
            }

            /// <summary>
            /// Looks a key up through parentValues in order and returns the first match found in a
            /// VisualElement's own Resources, so resources declared nearer this template override
            /// those further out. If no element has the key, it falls back to the application
            /// dictionary, whose indexer throws KeyNotFoundException for a missing key. The callers
            /// cast the result directly, so every key used here must exist somewhere along that
            /// chain.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                return Application.Current.Resources[key];
            }

            private static string Translate(string key)
            {
                // The localization extension is called without a service provider, so it cannot
                // depend on any XAML context. The result is cast straight to string.
                return (string)((IMarkupExtension)new LocalizationExtension { text = key }).ProvideValue(null);
            }
        }

        private sealed partial class TaxBasisItemTemplate
        {
            internal object[] parentValues;
            internal PayslipValues root;

            internal object LoadDataTemplate()
            {
                return root.CreateValueTemplate();
            }
        }
        #endregion
    }
}
