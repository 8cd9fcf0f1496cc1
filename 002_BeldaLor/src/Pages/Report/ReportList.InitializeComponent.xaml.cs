/*
 * Builds the report page in code: segment tabs above a report list and a swipeable history list,
 * both toggled through reportListVisible.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace BeldaLor.Pages.Report
{
    /// <summary>
    /// Generic report display page.
    /// </summary>
    public partial class ReportList : ContentPageBase
	{
        private void InitializeComponent()
        {
            @this = this;

            Resources.Add("pageCountFormat", "");
            Resources.Add("pfiErrorVisible", new PrintFileInfoErrorVisibleConverter());
            Resources.Add("pfiErrorInvisible", new PrintFileInfoErrorInvisibleConverter());
            Resources.Add("printFileInfoTemplate", new DataTemplate(LoadPrintFileInfoTemplate));
            Resources.Add("processInfoTemplate", new DataTemplate(LoadProcessInfoTemplate));
            Resources.Add("downloadTemplate", new DataTemplate(LoadDownloadTemplate));

            StackLayout layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["ScreenBackgroundColor"]
            };

            segReports = new SfSegmentedControl
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                VisibleSegmentsCount = 2,
                SelectionAnimationDuration = 0d,
                Margin = new Thickness(20d),
                SelectionIndicatorSettings = new SelectionIndicatorSettings
                {
                    CornerRadius = 0d,
                    Position = SelectionIndicatorPosition.Fill,
                    Color = (Color)Application.Current.Resources["PrimaryColor"]
                }
            };
            segReports.SelectionChanged += tabReportChanged;
            segReports.SetBinding(SfSegmentedControl.ItemsSourceProperty, "segmentButtonValues");
            layout.Children.Add(segReports);

            lstReports = new SfListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d),
                ItemSpacing = new Thickness(0d, 0d, 0d, 1d),
                AutoFitMode = AutoFitMode.Height,
                LoadMoreOption = LoadMoreOption.Manual,
                LoadMorePosition = LoadMorePosition.End,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                IsStickyHeader = true,
                ItemTemplate = new DataTemplate(LoadReportItemTemplate),
                GroupHeaderTemplate = new DataTemplate(LoadReportGroupHeaderTemplate)
            };
            lstReports.ItemTapped += lstReportsItemTapped;
            lstReports.SetBinding(SfListView.IsBusyProperty, "isBusy");
            lstReports.SetBinding(VisualElement.IsVisibleProperty, "reportListVisible");
            lstReports.SetBinding(SfListView.ItemsSourceProperty, "reportList");
            layout.Children.Add(lstReports);

            lstReportsHistory = new SfListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d),
                ItemSpacing = new Thickness(0d, 0d, 0d, 1d),
                AutoFitMode = AutoFitMode.Height,
                LoadMoreOption = LoadMoreOption.Manual,
                LoadMorePosition = LoadMorePosition.End,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                AllowSwiping = true,
                SwipeThreshold = 40d,
                SwipeOffset = 120d,
                RightSwipeTemplate = new DataTemplate(LoadReportHistorySwipeTemplate),
                GroupHeaderTemplate = new DataTemplate(LoadReportHistoryGroupHeaderTemplate),
                ItemTemplate = new ReportHistoryTemplateSelector { owner = this }
            };
            lstReportsHistory.SwipeStarted += reportsHistorySwipeStarted;
            lstReportsHistory.SetBinding(SfListView.IsBusyProperty, "isBusy");
            lstReportsHistory.SetBinding(SfListView.ItemsSourceProperty, "reportHistoryList");
            lstReportsHistory.ItemTapped += lstReportsHistoryItemTapped;
            lstReportsHistory.SetBinding(VisualElement.IsVisibleProperty, new Binding("reportListVisible", converter: (IValueConverter)Application.Current.Resources["inverseBoolConverter"]));
            layout.Children.Add(lstReportsHistory);

            Content = layout;
        }
    }
}
