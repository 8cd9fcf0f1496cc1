/*
 * Builds the whole page in code: a title bar with a filter button, a scrollable multi-select list
 * under a fixed header, and a Disapprove/Approve bar laid over the bottom of the list.
 * InitializeComponent creates every view, wires the click and tap handlers, and registers the
 * named views in the page's name scope so they can be found by name. Row views come from two
 * template loaders that both call the page's LoadDataTemplate; the loader for unselected rows then
 * restyles one label of the row it gets back. Resources are read through GetStaticResource, which
 * checks the page dictionary before the application one, and text through Localize.
 */
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet {

    public partial class ApproveTimesheetManualContratados : ContentPageBase {

        /// <summary>
        /// Holds the page itself; it is set first in InitializeComponent and registered in the name
        /// scope under the page's default StyleId.
        /// </summary>
        private ApproveTimesheetManualContratados pagTimesheet;
        private StackLayout CustomToolbar;
        private SfListView lstContratados;
        private Button btnReprove;
        private Button btnAprove;

        /// <summary>
        /// Must run once, before the page is shown: it replaces Content and the title view, and a
        /// second call would register the same five names again in a scope that already holds them.
        /// </summary>
        private void InitializeComponent () {
            pagTimesheet = this;
            // A StyleId set by the caller is kept; only an unset one gets the default name.
            if (StyleId == null) {
                StyleId = "pagTimesheet";
            }

            Title = Localize("SelectEmployee");

            // Title view with the custom toolbar
            var titleView = new StackLayout {
                BackgroundColor = Color.FromRgb(244, 246, 252),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            CustomToolbar = new StackLayout {
                StyleId = "CustomToolbar",
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // A dynamic resource, so the bar's colour follows later changes to SecondaryColor in
            // the resource dictionaries.
            CustomToolbar.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryColor");

            // The font resource must be an OnPlatform<string>; the double cast unwraps it to the
            // running platform's value and throws InvalidCastException for any other type. The
            // title is centred on iOS and left-aligned on Android and UWP.
            var toolbarTitle = new Label {
                Text = Localize("SelectEmployee"),
                FontSize = 20,
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("open-sans-semiBold"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = new OnPlatform<LayoutOptions> {
                    Platforms = {
                        new On { Platform = new List<string> { "iOS" }, Value = LayoutOptions.CenterAndExpand },
                        new On { Platform = new List<string> { "Android", "UWP" }, Value = LayoutOptions.StartAndExpand }
                    }
                }
            };
            toolbarTitle.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
            CustomToolbar.Children.Add(toolbarTitle);

            // The icon is a glyph of the fa-solid font, so its text only shows correctly with that
            // font; the right margin of 10 keeps it off the bar's edge.
            var filterButton = new Button {
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("fa-solid"),
                WidthRequest = 20,
                FontSize = 20,
                Text = "\uf0b0",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            filterButton.SetDynamicResource(Button.TextColorProperty, "TextColorToPrimary");
            filterButton.Clicked += ToolbarItem_Clicked;
            CustomToolbar.Children.Add(filterButton);

            titleView.Children.Add(CustomToolbar);
            // The stack replaces the navigation bar's standard title, while Title stays set for
            // anything else that reads it.
            NavigationPage.SetTitleView(this, titleView);

            // Page content
            var pageGrid = new Grid();
            // There is a single star row: the scroll view and the action bar both go in row 0, so
            // the bar, added later, is drawn over the bottom of the list rather than below it.
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 0);

            var listLayout = new AbsoluteLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var listContainer = new StackLayout {
                Padding = new Thickness(0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = new Color(1, 1, 1, 1)
            };

            var listGrid = new Grid {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // Row 0 is a fixed 50-unit header; row 1 takes the rest of the height for the list.
            listGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Negative left and right margins of 20 stretch the grey header band past the edges of
            // its grid.
            var headerLayout = new StackLayout {
                Padding = new Thickness(0, 0),
                Margin = new Thickness(-20, 0, -20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(220, 220, 220)
            };
            Grid.SetRow(headerLayout, 0);

            // The height resource must be a boxed double, or the cast throws.
            var headerLabel = new Label {
                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = (double)GetStaticResource("defaultListViewItemHeight"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 16,
                TextColor = Color.FromRgb(82, 82, 82),
                Text = Localize("PeopleMarcManual")
            };
            headerLayout.Children.Add(headerLabel);
            listGrid.Children.Add(headerLayout);

            // In Multiple mode a tap adds a row to the selection or removes it, switching it
            // between SelectedItemTemplate and ItemTemplate, and ItemTapped is raised as well.
            lstContratados = new SfListView {
                StyleId = "lstContratados",
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(-10, 0, 0, 0),
                AutoFitMode = AutoFitMode.Height,
                ItemSpacing = new Thickness(10, 10, 0, 0),
                IsVisible = true,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                SelectionGesture = TouchGesture.Tap,
                AllowSwiping = true,
                LoadMoreOption = LoadMoreOption.Manual,
                LoadMorePosition = LoadMorePosition.Bottom,
                IsScrollingEnabled = true
            };
            Grid.SetRow(lstContratados, 1);
            lstContratados.ItemTapped += lstContratados_ItemTapped;

            // LoadTemplate is set through IDataTemplate so the list asks the loader for a fresh
            // view each time it needs a selected row.
            var selectedItemTemplate = new DataTemplate();
            ((IDataTemplate)selectedItemTemplate).LoadTemplate = new SelectedItemTemplateLoader {
                root = this,
                parentValues = new object[] { selectedItemTemplate, lstContratados, listGrid, listContainer, listLayout, scrollView, pageGrid, this }
            }.LoadDataTemplate;
            lstContratados.SelectedItemTemplate = selectedItemTemplate;

            // The same mechanism gives unselected rows, through the loader that restyles the mark.
            var itemTemplate = new DataTemplate();
            ((IDataTemplate)itemTemplate).LoadTemplate = new ItemTemplateLoader {
                root = this,
                parentValues = new object[] { itemTemplate, lstContratados, listGrid, listContainer, listLayout, scrollView, pageGrid, this }
            }.LoadDataTemplate;
            lstContratados.ItemTemplate = itemTemplate;

            listGrid.Children.Add(lstContratados);
            listContainer.Children.Add(listGrid);
            listLayout.Children.Add(listContainer);
            scrollView.Content = listLayout;
            pageGrid.Children.Add(scrollView);

            // Approve / disapprove bar
            var actionBar = new StackLayout {
                HeightRequest = 70,
                WidthRequest = 500,
                Padding = new Thickness(0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = new Color(1, 1, 1, 1)
            };
            // Row 0 with End alignment pins the 70-high bar to the bottom of the page grid, on top
            // of the scroll view.
            Grid.SetRow(actionBar, 0);

            var actionGrid = new Grid();
            // Column 0 is a fixed 200 wide for Disapprove; column 1 stretches, and End alignment
            // pushes Approve to its right edge.
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            btnReprove = new Button {
                StyleId = "btnReprove",
                HeightRequest = 52,
                WidthRequest = 175,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(20, 10, 0, 0),
                FontSize = 20,
                Text = Localize("Disapprove"),
                IsVisible = true
            };
            btnReprove.SetDynamicResource(VisualElement.StyleProperty, "DefaultButton");
            Grid.SetColumn(btnReprove, 0);
            btnReprove.Clicked += OnReproveClick;
            actionGrid.Children.Add(btnReprove);

            btnAprove = new Button {
                StyleId = "btnAprove",
                HeightRequest = 52,
                WidthRequest = 175,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 20, 0),
                FontSize = 20,
                Text = Localize("Approve"),
                IsVisible = true
            };
            btnAprove.SetDynamicResource(VisualElement.StyleProperty, "DefaultButton");
            Grid.SetColumn(btnAprove, 1);
            btnAprove.Clicked += OnAproveClick;
            actionGrid.Children.Add(btnAprove);

            actionBar.Children.Add(actionGrid);
            pageGrid.Children.Add(actionBar);

            Content = pageGrid;

            // An existing scope is reused if one is attached, otherwise a new one is attached, so
            // FindByName on the page resolves these names.
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("pagTimesheet", this);
            nameScope.RegisterName("CustomToolbar", CustomToolbar);
            nameScope.RegisterName("lstContratados", lstContratados);
            nameScope.RegisterName("btnReprove", btnReprove);
            nameScope.RegisterName("btnAprove", btnAprove);
        }

        /// <summary>
        /// Runs the localization markup extension directly, with no service provider, and casts its
        /// value to string; a non-string value would throw.
        /// </summary>
        private static string Localize (string key) {
            return (string)((IMarkupExtension)new LocalizationExtension { text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Page resources win when present; otherwise the application dictionary's indexer is used,
        /// which throws KeyNotFoundException when the key is in neither dictionary.
        /// </summary>
        private object GetStaticResource (string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds a selected row (LoadDataTemplate, green check).
        /// </summary>
        private sealed class SelectedItemTemplateLoader {
            internal ApproveTimesheetManualContratados root;
            internal object[] parentValues;

            /// <summary>
            /// Selected rows use the page's row view unchanged.
            /// </summary>
            internal object LoadDataTemplate () {
                return root.LoadDataTemplate();
            }
        }

        /// <summary>
        /// Builds a row as ApproveTimesheetManualContratados.xaml draws it: the selected row with
        /// the grey dot in place of the green check.
        /// </summary>
        private sealed class ItemTemplateLoader {
            internal ApproveTimesheetManualContratados root;
            internal object[] parentValues;

            internal object LoadDataTemplate () {
                var row = (StackLayout)root.LoadDataTemplate();
                // Walks a fixed path: the row's first child must be a Grid whose second child is a
                // StackLayout holding the mark label first; any other shape throws
                // InvalidCastException or ArgumentOutOfRangeException.
                var mark = (Label)((StackLayout)((Grid)row.Children[0]).Children[1]).Children[0];
                // Only this glyph and its colour change, so selected and unselected rows differ in
                // this one label.
                mark.Text = "\uF111";
                mark.TextColor = Color.LightSlateGray;
                return row;
            }
        }
    }
}
