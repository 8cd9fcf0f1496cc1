// Stand-in for Syncfusion's SfRotator: a ContentView that shows ItemsSource[SelectedIndex] through
// ItemTemplate (BindingContext = the item) and raises SelectedIndexChanged when SelectedIndex changes.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    public enum NavigationDirection { Horizontal }
    public enum NavigationStripMode { Dots }
    public enum NavigationStripPosition { Top }

    public class SelectedIndexChangedEventArgs : EventArgs
    {
        public SelectedIndexChangedEventArgs(int index) => Index = index;
        public int Index { get; }
    }

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null, propertyChanged: (b, o, n) =>
        {
            var r = (SfRotator)b;
            if (o is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= r.OnItemsChanged;
            if (n is INotifyCollectionChanged newItems) newItems.CollectionChanged += r.OnItemsChanged;
            r.Show();
        });

        int selectedIndex;
        DataTemplate itemTemplate;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => itemTemplate; set { itemTemplate = value; views.Clear(); Show(); } }
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                Show();
                SelectedIndexChanged?.Invoke(this, new SelectedIndexChangedEventArgs(value));
            }
        }
        public NavigationDirection NavigationDirection { get; set; }
        public NavigationStripMode NavigationStripMode { get; set; }
        public NavigationStripPosition NavigationStripPosition { get; set; }
        public Color DotsBorderColor { get; set; }
        public bool EnableLooping { get; set; }
        public bool EnableSwiping { get; set; }
        public event EventHandler<SelectedIndexChangedEventArgs> SelectedIndexChanged;

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Show();

        // Each item's view is made once, as the rotator keeps one view per item.
        readonly System.Collections.Generic.Dictionary<object, View> views = new System.Collections.Generic.Dictionary<object, View>();

        /// <summary>
        /// Only the selected item is shown, with no navigation strip or swiping whatever
        /// NavigationStripMode and EnableSwiping say.
        /// </summary>
        void Show()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(selectedIndex);
            if (item != null && !views.ContainsKey(item) && ItemTemplate?.CreateContent() is View made)
            {
                // In the tree first, then bound to its item, as a list's cell is.
                views[item] = Content = made;
                made.BindingContext = item;
            }
            Content = item != null && views.TryGetValue(item, out View view) ? view : null;
        }
    }
}
