// Stand-in for Syncfusion's SfChart: a ContentView that holds its axes, legend, behaviors and series and
// shows each series' points as Labels, read from the series' ItemsSource through XBindingPath/YBindingPath
// ("x: y" for a line series, where a tap selects the point when EnableDataPointSelection; "x: y (p%)" of
// the stacked total for a 100% stacking bar). Series take the chart's BindingContext; each redraw raises
// SeriesRendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartAutoScrollingMode { End }
    public enum AxisElementPosition { Inside }
    public enum ChartAxisLabelAlignment { End }
    public enum LegendPlacement { Right }
    public enum DataMarkerType { Ellipse }

    public class ChartScrollEventArgs : EventArgs { }

    public abstract class ChartBehavior { }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableZooming { get; set; }
        public bool EnableDoubleTap { get; set; }
        public bool EnableSelectionZooming { get; set; }
    }

    public abstract class ChartAxis
    {
        public bool IsVisible { get; set; } = true;
        public bool ShowMajorGridLines { get; set; }
        public bool EnableAutoIntervalOnZooming { get; set; }
        public double PlotOffset { get; set; }
    }

    public class CategoryAxis : ChartAxis
    {
        public double AutoScrollingDelta { get; set; }
        public ChartAutoScrollingMode AutoScrollingMode { get; set; }
        public double ZoomPosition { get; set; }
    }

    public class NumericalAxis : ChartAxis
    {
        public AxisElementPosition TickPosition { get; set; }
        public bool OpposedPosition { get; set; }
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public bool ShowMinorGridLines { get; set; }
        public ChartLineStyle AxisLineStyle { get; set; }
        public ChartAxisTickStyle MajorTickStyle { get; set; }
        public ChartAxisLabelStyle LabelStyle { get; set; }
    }

    public class ChartLineStyle
    {
        public Color StrokeColor { get; set; }
        public double StrokeWidth { get; set; }
    }

    public class ChartAxisTickStyle : ChartLineStyle
    {
        public double TickSize { get; set; }
    }

    public class ChartLegendLabelStyle
    {
        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        public Color TextColor { get; set; }
    }

    public class ChartAxisLabelStyle : ChartLegendLabelStyle
    {
        public Thickness Margin { get; set; }
        public ChartAxisLabelAlignment LabelAlignment { get; set; }
        public AxisElementPosition LabelsPosition { get; set; }
    }

    public class ChartLegend
    {
        public LegendPlacement DockPosition { get; set; }
        public double IconHeight { get; set; }
        public double IconWidth { get; set; }
        public bool ToggleSeriesVisibility { get; set; }
        public ChartLegendLabelStyle LabelStyle { get; set; }
    }

    public class ChartDataMarker
    {
        public bool ShowMarker { get; set; }
        public bool ShowLabel { get; set; }
        public DataMarkerType MarkerType { get; set; }
        public double MarkerWidth { get; set; }
        public double MarkerHeight { get; set; }
        public Color MarkerColor { get; set; }
        public Color MarkerBorderColor { get; set; }
        public double MarkerBorderWidth { get; set; }
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null, propertyChanged: (b, o, n) =>
        {
            var s = (ChartSeries)b;
            if (o is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= s.OnItemsChanged;
            if (n is INotifyCollectionChanged newItems) newItems.CollectionChanged += s.OnItemsChanged;
            s.Changed?.Invoke();
        });

        internal event Action Changed;
        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Changed?.Invoke();
        protected void Redraw() => Changed?.Invoke();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public string Label { get; set; }
        public Color Color { get; set; }

        internal List<(object X, double Y)> Points() => (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            .Select(item => (Read(item, XBindingPath), Convert.ToDouble(Read(item, YBindingPath)))).ToList();

        static object Read(object item, string path) => path == null ? null : item?.GetType().GetProperty(path)?.GetValue(item);
    }

    public class LineSeries : ChartSeries
    {
        public static readonly BindableProperty SelectedDataPointIndexProperty = BindableProperty.Create(nameof(SelectedDataPointIndex), typeof(int), typeof(LineSeries), -1, propertyChanged: (b, o, n) => ((LineSeries)b).Redraw());
        public int SelectedDataPointIndex { get => (int)GetValue(SelectedDataPointIndexProperty); set => SetValue(SelectedDataPointIndexProperty, value); }
        public double StrokeWidth { get; set; }
        public bool EnableDataPointSelection { get; set; }
        public Color SelectedDataPointColor { get; set; }
        public ChartDataMarker DataMarker { get; set; }
    }

    public class StackingBar100Series : ChartSeries
    {
        public bool EnableTooltip { get; set; }
        public DataTemplate TooltipTemplate { get; set; }
    }

    public class SfChart : ContentView
    {
        public SfChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (ChartSeries series in e.NewItems ?? new ChartSeries[0])
                {
                    series.Changed += Render;
                    SetInheritedBindingContext(series, BindingContext);
                }
                Render();
            };
        }

        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        /// <summary>
        /// The axes, legend, behaviors, data markers, line styles and tooltips are only held.
        /// Render draws no axis or legend, and Scroll is never raised. Syncfusion's chart draws
        /// these parts and raises Scroll while the user pans.
        /// </summary>
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartLegend Legend { get; set; }
        public event EventHandler SeriesRendered;
        public event EventHandler<ChartScrollEventArgs> Scroll;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series) SetInheritedBindingContext(series, BindingContext);
        }

        void Render()
        {
            var rows = new StackLayout();
            // Each percentage is the point's share of the sum over every 100% stacking series and
            // every x value. Syncfusion's 100% stacking bar instead makes the stack at each x
            // value add up to 100%. Example: two series with points 1 and 3 at x A, and 2 and 2 at
            // x B, give a total of 8. Here that shows 12.5% and 37.5% at A, not 25% and 75%.
            double stackTotal = Series.OfType<StackingBar100Series>().Sum(s => s.Points().Sum(p => p.Y));
            foreach (var series in Series)
            {
                if (series.Label != null) rows.Children.Add(new Label { Text = series.Label });
                var points = series.Points();
                for (int i = 0; i < points.Count; i++)
                {
                    int index = i;
                    var label = new Label { Text = $"{points[i].X}: {points[i].Y}" };
                    if (series is StackingBar100Series && stackTotal != 0) label.Text += $" ({points[i].Y * 100 / stackTotal:0.#}%)";
                    if (series is LineSeries line)
                    {
                        if (line.SelectedDataPointIndex == i) label.Text += " ●";
                        if (line.EnableDataPointSelection) label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => line.SelectedDataPointIndex = index) });
                    }
                    rows.Children.Add(label);
                }
            }
            Content = rows;
            SeriesRendered?.Invoke(this, EventArgs.Empty);
        }
    }
}
