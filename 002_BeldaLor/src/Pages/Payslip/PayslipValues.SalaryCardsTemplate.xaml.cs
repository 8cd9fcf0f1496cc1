/*
 * Builds, in code, the payslip page's salary card block: a swipeable carousel holding a net-salary
 * line chart and a composition chart, a card with the selected month's net salary, and a grey
 * column-header bar. Everything is wired to the owning page through `root`. Charts and labels bind
 * to `root.lstMonths`, to `root.pagPayslip.viewModel` and to `root.layLookupProcessLpc`, and chart
 * events go to the page's own handlers. Styling comes from `FindResource`, which checks the page's
 * resources before the application's. `Localize` turns translation keys into fixed strings while
 * the view tree is built.
 */
using CarouselView.FormsPlugin.Abstractions;
using BeldaLor.Helpers;
using Syncfusion.SfChart.XForms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Effects.Semantic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        private sealed partial class SalaryCardsTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// The owning page, which supplies resources, named elements and event handlers. It
            /// must be set before `LoadDataTemplate` runs, because the first `FindResource` call
            /// inside the chart initializer already reads `root.Resources`.
            /// </summary>
            internal PayslipValues root;

            /// <summary>
            /// Creates a new view tree on every call, so each returned instance has its own charts
            /// and bindings. Every `FindResource` lookup and cast below must succeed, or the whole
            /// build throws.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Layout salary evolution chart
                var chartSalaryEvolution = new SfChart
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 90,
                    BackgroundColor = Color.FromHex("#FFFFFF"),
                    ChartBehaviors =
                    {
                        new ChartZoomPanBehavior
                        {
                            // Only the zoom gestures (pinch, double tap and selection) are
                            // switched off here. The chart still raises `Scroll`, which is wired
                            // to the page below.
                            EnableZooming = false,
                            EnableDoubleTap = false,
                            EnableSelectionZooming = false
                        }
                    },
                    PrimaryAxis = new CategoryAxis()
                    {
                        IsVisible = false,
                        ShowMajorGridLines = false,
                        EnableAutoIntervalOnZooming = false,
                        AutoScrollingDelta = 6,
                        AutoScrollingMode = ChartAutoScrollingMode.End,
                        PlotOffset = 50
                    },
                    SecondaryAxis = new NumericalAxis()
                    {
                        IsVisible = true,
                        TickPosition = AxisElementPosition.Inside,
                        OpposedPosition = true,
                        EnableAutoIntervalOnZooming = false,
                        PlotOffset = Device.RuntimePlatform == Device.Android ? 10 : 5,
                        AxisLineStyle = new ChartLineStyle { StrokeWidth = 0, StrokeColor = Color.Transparent },
                        LabelStyle = new ChartAxisLabelStyle
                        {
                            LabelsPosition = AxisElementPosition.Inside,
                            FontFamily = (OnPlatform<string>)FindResource("open-sans-light"),
                            TextColor = Color.FromHex("#C2C2C2"),
                            FontSize = 6,
                            LabelAlignment = ChartAxisLabelAlignment.End,
                            Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 0, -20) : new Thickness(0, 15, 0, 0)
                        },
                        MajorTickStyle = new ChartAxisTickStyle { TickSize = 0, StrokeColor = Color.Transparent, StrokeWidth = 1 }
                    }
                };
                // The page's own handlers react when the series has been rendered and when the
                // chart is scrolled, so the page can follow what the chart displays.
                chartSalaryEvolution.SeriesRendered += root.sfChartSalaryEvolution_SeriesRendered;
                chartSalaryEvolution.Scroll += root.sfChartSalaryEvolution_Scroll;

                // Plots each item's `netAmount` against its `date` category. The markers are white
                // with a border in the line colour, and selected points use the marker resource
                // colour.
                var chartLineSeries = new LineSeries
                {
                    XBindingPath = "date",
                    YBindingPath = "netAmount",
                    EnableDataPointSelection = true,
                    Color = (Color)FindResource("payslipLineSalaryEvolutionChart"),
                    SelectedDataPointColor = (Color)FindResource("payslipLineSalaryEvolutionChartMarker"),
                    StrokeWidth = 1,
                    DataMarker = new ChartDataMarker
                    {
                        ShowLabel = false,
                        ShowMarker = true,
                        MarkerType = DataMarkerType.Ellipse,
                        MarkerWidth = 9,
                        MarkerHeight = 9,
                        MarkerColor = Color.FromHex("#FFFFFF"),
                        MarkerBorderColor = (Color)FindResource("payslipLineSalaryEvolutionChart"),
                        MarkerBorderWidth = 1
                    }
                };
                // The series plots the same collection that the month list shows, so the chart and
                // the list always hold the same items. Each item therefore needs `date` and
                // `netAmount` members.
                chartLineSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding { Source = root.lstMonths, Path = "ItemsSource" });
                // Binding the series' own `BindingContext` to `dateSelectedIndex` means that each
                // change of that value replaces the context. This raises `BindingContextChanged`,
                // which is how the page's handler on the next line learns of a new selected index.
                chartLineSeries.SetBinding(BindableObject.BindingContextProperty, new Binding { Path = "dateSelectedIndex" });
                chartLineSeries.BindingContextChanged += root.chartLineSeries_BindingContextChanged;
                chartSalaryEvolution.Series.Add(chartLineSeries);

                // Layout donut chart
                var salarySeries = new StackingBar100Series
                {
                    Label = Localize("PayslipCompositionChartSalaryLabelText"),
                    XBindingPath = "dummy",
                    YBindingPath = "value",
                    Color = (Color)FindResource("payslipCompositionChartSalary"),
                    TooltipTemplate = (DataTemplate)FindResource("labelCompositionChart"),
                    EnableTooltip = true
                };
                // All three stacking series share one `dummy` X path, so their points fall on the
                // same category and stack into a single bar. `StackingBar100Series` scales the
                // stack to 100 percent, which matches the 0 to 100 secondary axis below. Their
                // `salary`, `extras` and `discounts` paths resolve against the context the series
                // inherit.
                salarySeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding { Path = "salary" });

                var extrasSeries = new StackingBar100Series
                {
                    Label = Localize("PayslipCompositionChartExtrasLabelText"),
                    XBindingPath = "dummy",
                    YBindingPath = "value",
                    Color = (Color)FindResource("payslipCompositionChartExtras"),
                    TooltipTemplate = (DataTemplate)FindResource("labelCompositionChart"),
                    EnableTooltip = true
                };
                extrasSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding { Path = "extras" });

                var discountsSeries = new StackingBar100Series
                {
                    Label = Localize("PayslipCompositionChartDiscountsLabelText"),
                    XBindingPath = "dummy",
                    YBindingPath = "value",
                    Color = (Color)FindResource("payslipCompositionChartDiscounts"),
                    TooltipTemplate = (DataTemplate)FindResource("labelCompositionChart"),
                    EnableTooltip = true
                };
                discountsSeries.SetBinding(ChartSeries.ItemsSourceProperty, new Binding { Path = "discounts" });

                // Both axes are hidden, so only the bar and the legend show.
                // `ToggleSeriesVisibility` lets a tap on a legend entry hide or show that part of
                // the stack.
                var chartComposition = new SfChart
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 90,
                    BackgroundColor = Color.FromHex("#FFFFFF"),
                    PrimaryAxis = new NumericalAxis()
                    {
                        IsVisible = false,
                        ShowMajorGridLines = false
                    },
                    SecondaryAxis = new NumericalAxis()
                    {
                        IsVisible = false,
                        ShowMajorGridLines = false,
                        Maximum = 100,
                        Minimum = 0,
                        ShowMinorGridLines = false
                    },
                    Legend = new ChartLegend
                    {
                        DockPosition = LegendPlacement.Right,
                        ToggleSeriesVisibility = true,
                        IconHeight = 12,
                        IconWidth = 12,
                        LabelStyle = new ChartLegendLabelStyle
                        {
                            TextColor = Color.FromHex("#010101"),
                            FontFamily = (OnPlatform<string>)FindResource("open-sans-light"),
                            FontSize = 11
                        }
                    },
                    Series =
                    {
                        salarySeries,
                        extrasSeries,
                        discountsSeries
                    }
                };

                // The two charts are built as ready-made views and passed as the carousel's items.
                // Item 0, the salary line chart, is shown first.
                var carousel = new CarouselViewControl
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = CarouselViewOrientation.Horizontal,
                    HeightRequest = 120,
                    Position = 0,
                    ShowIndicators = true,
                    ItemsSource = new View[]
                    {
                        new StackLayout { Children = { chartSalaryEvolution } },
                        new StackLayout { Children = { chartComposition } }
                    }
                };
                // Gives the carousel the page view model as context, and its descendants take that
                // context unless their own binding overrides it.
                carousel.SetBinding(BindableObject.BindingContextProperty, new Binding { Source = root.pagPayslip, Path = "viewModel" });
                // Visibility follows `layLookupProcessLpc.IsVisible` through the
                // `inverseBoolConverter` resource.
                carousel.SetBinding(VisualElement.IsVisibleProperty, new Binding
                {
                    Source = root.layLookupProcessLpc,
                    Path = "IsVisible",
                    Converter = (IValueConverter)FindResource("inverseBoolConverter")
                });
                // Removes the carousel and all of its children from the accessibility tree, so
                // screen readers skip both charts.
                carousel.SetValue(SemanticEffect.SemanticInclusionProperty, SemanticInclusion.ExcludeWithChildren);

                var netSalaryDateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 16,
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-light")
                };
                // The date goes through `dateConverter` with the `monthLongU` parameter, and the
                // result is placed into the localized `PayslipNetSalaryCardText` format string.
                netSalaryDateLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Path = "date",
                    ConverterParameter = "monthLongU",
                    Converter = (IValueConverter)FindResource("dateConverter"),
                    StringFormat = Localize("PayslipNetSalaryCardText")
                });

                var netSalaryAmountLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 22
                };
                // Shows `netAmount` through `floatConverter`, with `2` passed as the converter
                // parameter.
                netSalaryAmountLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Path = "netAmount",
                    ConverterParameter = "2",
                    Converter = (IValueConverter)FindResource("floatConverter")
                });

                var netSalaryCard = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(10),
                    BackgroundColor = (Color)FindResource("ItemBackgroundColor"),
                    Children =
                    {
                        netSalaryDateLabel,
                        netSalaryAmountLabel
                    }
                };
                // The card's context is the view model's `currentSelectedDate`, so the `date` and
                // `netAmount` paths above read from the selected item, the same member names the
                // line chart uses.
                netSalaryCard.SetBinding(BindableObject.BindingContextProperty, new Binding { Source = root.pagPayslip, Path = "viewModel.currentSelectedDate" });
                // The card's margin is taken from the view model rather than set here, so the view
                // model controls where the card sits.
                netSalaryCard.SetBinding(View.MarginProperty, new Binding { Source = root.pagPayslip, Path = "viewModel.netSalaryCardMargin" });

                var descriptionHeaderLabel = new Label
                {
                    TextColor = Color.FromHex("#FFFFFF"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold")
                };
                Grid.SetColumn(descriptionHeaderLabel, 0);
                // The label is bound to the indexer of `TranslationModel.instance` with this key,
                // with `caseConverter` applied using parameter `u`. `Localize`, by contrast,
                // returns a string that is fixed once the tree is built.
                descriptionHeaderLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Source = TranslationModel.instance,
                    Path = "[PayslipDescriptionHeader]",
                    Converter = (IValueConverter)FindResource("caseConverter"),
                    ConverterParameter = "u"
                });

                var valueHeaderLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.FromHex("#FFFFFF"),
                    FontFamily = (OnPlatform<string>)FindResource("open-sans-semiBold")
                };
                Grid.SetColumn(valueHeaderLabel, 1);
                valueHeaderLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Source = TranslationModel.instance,
                    Path = "[PayslipValueHeader]",
                    Converter = (IValueConverter)FindResource("caseConverter"),
                    ConverterParameter = "u"
                });

                var headerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(15, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        descriptionHeaderLabel,
                        valueHeaderLabel
                    }
                };
                Grid.SetRow(headerLayout, 0);
                // Sets the view model as context so that the accessibility name bound two lines
                // below resolves against it.
                headerLayout.SetBinding(BindableObject.BindingContextProperty, new Binding { Source = root.pagPayslip, Path = "viewModel" });
                // The header row becomes one accessible element. Its accessible name comes from
                // `conctDescValue`, and it is announced as a level-one heading.
                AutomationProperties.SetIsInAccessibleTree(headerLayout, true);
                headerLayout.SetBinding(AutomationProperties.NameProperty, new Binding { Path = "conctDescValue" });
                headerLayout.SetValue(SemanticEffect.HeadingLevelProperty, HeadingLevel.H1);

                // A 25-unit row with a star column and a zero-width column. `headerLayout` sets no
                // column, so it sits in column 0 and takes the full width.
                var headerGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(15, 0),
                    BackgroundColor = Color.FromHex("#757575"),
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = new GridLength(0) }
                        },
                    RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(25) }
                        },
                    Children = { headerLayout }
                };

                // Stacks the three blocks from top to bottom in this order: carousel, net salary
                // card, then header bar.
                return new StackLayout
                {
                    Children =
                    {
                        carousel,
                        netSalaryCard,
                        headerGrid
                    }
                };
            }

            /// <summary>
            /// Resources in the page's own dictionary take precedence over those with the same key
            /// at application level. If neither has the key, the application dictionary's indexer
            /// throws `KeyNotFoundException`, and callers cast the result, so a value of the wrong
            /// type throws `InvalidCastException`.
            /// </summary>
            private object FindResource(string key)
            {
                // The null check is needed because a page may have no resource dictionary of its
                // own. In that case the lookup goes straight to the application.
                if (root.Resources != null && root.Resources.TryGetValue(key, out object value))
                    return value;

                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Calls the XAML localization extension from code, with the key as its text.
            /// `ProvideValue` receives null in place of a service provider, and the result is cast
            /// to string.
            /// </summary>
            private static string Localize(string key)
            {
                return (string)((IMarkupExtension)new LocalizationExtension { text = key }).ProvideValue(null);
            }
        }
    }
}
