// Stand-in for Syncfusion's list view enums, event arguments and layout managers, as the app's list
// pages read them (ItemData, ItemType, Cancel; GridLayout.SpanCount; LayoutManager.ScrollToRowIndex).
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum ItemType { Record, Footer }
    public enum AutoFitMode { None, Height, DynamicHeight }
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum LoadMoreOption { None, Auto, Manual }
    public enum LoadMorePosition { Bottom, End }
    public enum ScrollToPosition { Start, Center, End }
    public enum TouchGesture { Tap }
    public enum Orientation { Vertical, Horizontal }
    public enum AccessibilityMode { Automatic }

    public delegate void ItemTappedEventHandler(object sender, ItemTappedEventArgs e);

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(ItemType itemType, object itemData, Point position) { ItemType = itemType; ItemData = itemData; Position = position; }
        public ItemType ItemType { get; }
        public object ItemData { get; }
        public Point Position { get; }
    }

    public class ItemAppearingEventArgs : EventArgs
    {
        public ItemAppearingEventArgs(object itemData) => ItemData = itemData;
        public object ItemData { get; }
    }

    public class SwipeStartedEventArgs : CancelEventArgs
    {
        public SwipeStartedEventArgs(object itemData) => ItemData = itemData;
        public object ItemData { get; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public SwipeEndedEventArgs(object itemData) => ItemData = itemData;
        public object ItemData { get; }
    }

    /// <summary>
    /// Neither selection argument class carries AddedItems or RemovedItems here, unlike the
    /// control's, so handlers must read SelectedItems instead.
    /// </summary>
    public class ItemSelectionChangingEventArgs : EventArgs { public bool Cancel { get; set; } }
    public class ItemSelectionChangedEventArgs : EventArgs { }
    public class ItemSelectedEventArgs : EventArgs { }
    /// <summary>
    /// Carries no ScrollState, unlike the control's arguments.
    /// </summary>
    public class ScrollStateChangedEventArgs : EventArgs { }
    public class ListViewLoadedEventArgs : EventArgs { }
    public class ResetSwipeEventArgs : EventArgs { }

    public abstract class LayoutBase
    {
        internal SfListView ListView;
        public void ScrollToRowIndex(int rowIndex, bool disableAnimation) => ScrollToRowIndex(rowIndex, ScrollToPosition.Start, disableAnimation);
        public void ScrollToRowIndex(int rowIndex, ScrollToPosition position, bool disableAnimation) => ListView?.ScrollToRow(rowIndex, position, !disableAnimation);
    }

    public class LinearLayout : LayoutBase { }
    public class GridLayout : LayoutBase { public int SpanCount { get; set; } = 1; }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public class ExtendedScrollView : ScrollView { }

    public static class SfListViewHelper
    {
        public static ExtendedScrollView GetScrollView(this SfListView listView) => listView.scroll;
    }
}
