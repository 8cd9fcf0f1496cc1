// Stand-in for Syncfusion's SfPullToRefresh: a Xamarin.Forms RefreshView that shows PullableContent;
// a pull (IsRefreshing set to true) raises Refreshing and runs Command. The pull and progress
// settings are held.
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public enum TransitionType { SlideOnTop, Push }

    public class SfPullToRefresh : RefreshView
    {
        static BindableProperty P<T>(string name, T def = default, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(SfPullToRefresh), def, propertyChanged: changed);

        public static readonly BindableProperty PullableContentProperty = P<View>(nameof(PullableContent), changed: (b, o, n) => ((SfPullToRefresh)b).Content = (View)n);
        public static readonly BindableProperty IsBusyProperty = P<bool>(nameof(IsBusy));
        public static readonly BindableProperty ProgressStrokeWidthProperty = P<double>(nameof(ProgressStrokeWidth));
        public static readonly BindableProperty PullingThresholdProperty = P<double>(nameof(PullingThreshold));
        public static readonly BindableProperty RefreshContentHeightProperty = P<double>(nameof(RefreshContentHeight));
        public static readonly BindableProperty RefreshContentWidthProperty = P<double>(nameof(RefreshContentWidth));
        public static readonly BindableProperty RefreshContentThresholdProperty = P<double>(nameof(RefreshContentThreshold));
        public static readonly BindableProperty TransitionModeProperty = P<TransitionType>(nameof(TransitionMode));

        public View PullableContent { get => (View)GetValue(PullableContentProperty); set => SetValue(PullableContentProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public double ProgressStrokeWidth { get => (double)GetValue(ProgressStrokeWidthProperty); set => SetValue(ProgressStrokeWidthProperty, value); }
        public double PullingThreshold { get => (double)GetValue(PullingThresholdProperty); set => SetValue(PullingThresholdProperty, value); }
        public double RefreshContentHeight { get => (double)GetValue(RefreshContentHeightProperty); set => SetValue(RefreshContentHeightProperty, value); }
        public double RefreshContentWidth { get => (double)GetValue(RefreshContentWidthProperty); set => SetValue(RefreshContentWidthProperty, value); }
        public double RefreshContentThreshold { get => (double)GetValue(RefreshContentThresholdProperty); set => SetValue(RefreshContentThresholdProperty, value); }
        public TransitionType TransitionMode { get => (TransitionType)GetValue(TransitionModeProperty); set => SetValue(TransitionModeProperty, value); }
        public Color ProgressBackgroundColor { get; set; }
        public Color ProgressStrokeColor { get; set; }
        public bool ShowLastUpdated { get; set; }
        /// <summary>
        /// Only held: the pull shows the RefreshView's own spinner, never this view, unlike the
        /// Syncfusion control, which draws PullingContent while pulling.
        /// </summary>
        public View PullingContent { get; set; }
        public DataTemplate LastUpdatedTimeTemplate { get; set; }
    }
}
