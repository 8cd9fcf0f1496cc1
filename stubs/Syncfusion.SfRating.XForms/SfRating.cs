// Stand-in for Syncfusion's SfRating: a row of ItemCount tappable items; a tap on item N sets Value to N
// and raises ValueChanged. Items up to Value show as rated: the SfRatingItem's SelectedView (else its
// UnSelectedView) with EnableCustomView, otherwise a Label "N★" or "N☆".
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public enum TooltipPlacement { TopLeft }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(double value) => Value = value;
        public double Value { get; }
    }

    public class SfRatingItem
    {
        public View SelectedView { get; set; }
        public View UnSelectedView { get; set; }
    }

    public class SfRatingSettings
    {
        public Color RatedFill { get; set; }
        public Color RatedStroke { get; set; }
        public Color UnRatedStroke { get; set; }
    }

    public class SfRating : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRating), 0d, propertyChanged: (b, o, n) =>
        {
            var r = (SfRating)b;
            r.Paint();
            r.ValueChanged?.Invoke(r, new ValueEventArgs((double)n));
        });
        public static readonly BindableProperty ItemCountProperty = BindableProperty.Create(nameof(ItemCount), typeof(int), typeof(SfRating), 5, propertyChanged: (b, o, n) => ((SfRating)b).Build());

        readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal };
        ObservableCollection<SfRatingItem> items;

        public SfRating() { Content = row; Build(); }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public int ItemCount { get => (int)GetValue(ItemCountProperty); set => SetValue(ItemCountProperty, value); }
        public ObservableCollection<SfRatingItem> Items { get => items; set { items = value; Build(); } }
        public bool EnableCustomView { get; set; }
        public double ItemSize { get; set; }
        public double ItemSpacing { get => row.Spacing; set => row.Spacing = value; }
        public TooltipPlacement TooltipPlacement { get; set; }
        public SfRatingSettings RatingSettings { get; set; }
        public event EventHandler<ValueEventArgs> ValueChanged;

        void Build()
        {
            row.Children.Clear();
            for (int i = 1; i <= ItemCount; i++)
            {
                int n = i;
                var slot = new ContentView();
                slot.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Value = n) });
                row.Children.Add(slot);
            }
            Paint();
        }

        void Paint()
        {
            for (int i = 0; i < row.Children.Count; i++)
            {
                // Only ItemCount and Value decide the look: ItemSize and RatingSettings colours
                // are never used here, unlike the Syncfusion control, which sizes and colours its
                // stars with them.
                bool rated = i + 1 <= Value;
                var item = EnableCustomView && items != null && i < items.Count ? items[i] : null;
                ((ContentView)row.Children[i]).Content = item != null ? (rated ? item.SelectedView : item.UnSelectedView) : new Label { Text = (i + 1) + (rated ? "★" : "☆") };
            }
        }
    }
}
