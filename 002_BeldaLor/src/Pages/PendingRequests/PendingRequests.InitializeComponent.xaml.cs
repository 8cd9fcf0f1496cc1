/*
 * Builds the page in code: an absolute layout holds a pull-to-refresh control wrapping a
 * multi-select, swipeable list with header, item and right-swipe templates, and routes refresh,
 * tap, scroll and swipe events to this class's handlers.
 */
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;

namespace BeldaLor.Pages.PendingRequests
{
    public partial class PendingRequests : ContentPageBase
    {
        private PendingRequests @this;
        private SfPullToRefresh pullToRefresh;
        private SfListView lstPendencias;

        //Método de inicialização de Layout
        private void InitializeComponent()
        {
            @this = this;
            Title = (string)((IMarkupExtension)new LocalizationExtension { text = "PendingRequests" }).ProvideValue(null);

            AbsoluteLayout absoluteLayout = new AbsoluteLayout();
            absoluteLayout.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.0d, 0.0d, 1d, 1d));
            absoluteLayout.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.SizeProportional);
            absoluteLayout.BackgroundColor = (Color)Application.Current.Resources["ScreenBackgroundColor"];

            pullToRefresh = new SfPullToRefresh();
            pullToRefresh.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.0d, 0.0d, 1d, 1d));
            pullToRefresh.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.SizeProportional);
            pullToRefresh.SetValue(SfPullToRefresh.IsRefreshingProperty, false);
            pullToRefresh.ProgressBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
            pullToRefresh.ProgressStrokeColor = (Color)Application.Current.Resources["TextColorToPrimary"];
            pullToRefresh.SetValue(SfPullToRefresh.ProgressStrokeWidthProperty, 5d);
            pullToRefresh.SetValue(SfPullToRefresh.PullingThresholdProperty, 120d);
            pullToRefresh.SetValue(SfPullToRefresh.RefreshContentHeightProperty, 50d);
            pullToRefresh.SetValue(SfPullToRefresh.RefreshContentThresholdProperty, 50d);
            pullToRefresh.SetValue(SfPullToRefresh.RefreshContentWidthProperty, 50d);
            pullToRefresh.SetValue(SfPullToRefresh.TransitionModeProperty, TransitionType.Push);
            pullToRefresh.Refreshing += ptrRefreshing;

            lstPendencias = new SfListView();
            lstPendencias.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0.0d, 20d, 0.0d, 0.0d));
            lstPendencias.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            lstPendencias.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            lstPendencias.SetValue(View.MarginProperty, new Thickness(0.0d));
            lstPendencias.SetValue(SfListView.IsStickyHeaderProperty, true);
            lstPendencias.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
            lstPendencias.SetValue(SfListView.LoadMoreOptionProperty, LoadMoreOption.Manual);
            lstPendencias.SetValue(SfListView.LoadMorePositionProperty, LoadMorePosition.Bottom);
            lstPendencias.SetValue(SfListView.SelectionModeProperty, SelectionMode.Multiple);
            lstPendencias.ItemTapped += lstPendenciasItemTapped;
            lstPendencias.SetValue(SfListView.ItemSpacingProperty, new Thickness(0.0d, 0.0d, 0.0d, 1d));
            lstPendencias.FooterSize = (double)Application.Current.Resources["listViewBottomHeight"];
            lstPendencias.ScrollStateChanged += lstPendenciasScrollStateChanged;
            lstPendencias.SetValue(SfListView.AllowSwipingProperty, true);
            lstPendencias.SetValue(SfListView.SwipeOffsetProperty, 120d);
            lstPendencias.SwipeStarted += lstPendenciasSwipeStarted;
            lstPendencias.SwipeReset += lstPendenciasSwipeReset;

            DataTemplate headerTemplate = new DataTemplate();
            ((IDataTemplate)headerTemplate).LoadTemplate = new HeaderTemplateLoader
            {
                parentValues = new object[] { headerTemplate, lstPendencias, pullToRefresh, absoluteLayout, this },
                root = this
            }.LoadDataTemplate;
            lstPendencias.SetValue(SfListView.HeaderTemplateProperty, headerTemplate);

            lstPendencias.SetValue(SfListView.ItemTemplateProperty, CreateItemTemplate());

            lstPendencias.SetValue(SfListView.RightSwipeTemplateProperty, CreateSwipeTemplate());

            pullToRefresh.SetValue(SfPullToRefresh.PullableContentProperty, lstPendencias);
            absoluteLayout.Children.Add(pullToRefresh);
            SetValue(ContentPage.ContentProperty, absoluteLayout);
        }

        private sealed partial class HeaderTemplateLoader
        {
            /// <summary>
            /// Holds the header template, list, pull-to-refresh, layout and page, in that order
            /// from the template outward.
            /// </summary>
            internal object[] parentValues;
            internal PendingRequests root;
        }
    }
}
