// Stand-in for Syncfusion's SfTabView: a ContentView that shows the Content of Items[SelectedIndex] and
// raises SelectionChanged when SelectedIndex changes.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum TabDisplayMode { NoHeader }

    public class SfTabItem
    {
        public View Content { get; set; }
    }

    public class TabItemCollection : ObservableCollection<SfTabItem> { }

    public class SelectionChangedEventArgs : EventArgs { }

    public class SfTabView : ContentView
    {
        TabItemCollection items;
        int selectedIndex;

        public SfTabView() => Items = new TabItemCollection();

        public TabItemCollection Items
        {
            get => items;
            set
            {
                if (items != null) items.CollectionChanged -= OnItemsChanged;
                items = value;
                items.CollectionChanged += OnItemsChanged;
                Show();
            }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                Show();
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public int VisibleHeaderCount { get; set; }
        public TabDisplayMode DisplayMode { get; set; }
        public bool EnableSwiping { get; set; }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void OnItemsChanged(object sender, EventArgs e) => Show();
        /// <summary>
        /// Only the selected item's Content is shown, with no tab headers whatever DisplayMode
        /// says.
        /// </summary>
        void Show() => Content = selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex].Content : null;
    }
}
