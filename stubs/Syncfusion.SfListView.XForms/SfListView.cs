// Stand-in for Syncfusion's SfListView: a ContentView whose ScrollView holds a StackLayout of views made
// from ItemTemplate (or a DataTemplateSelector) for each item of its DataSource, grouped by the first
// GroupDescriptor under GroupHeaderTemplate and filtered by DataSource.Filter, between HeaderTemplate and
// FooterTemplate, with a busy indicator and a "Load more" button that runs LoadMoreCommand.
// For the host: TapItem(item) raises ItemTapped and updates SelectedItem/SelectedItems as SelectionMode
// says (every item view also has a TapGestureRecognizer whose Command calls it); SwipeItem(item) raises
// SwipeStarted/SwipeEnded and shows RightSwipeTemplate under the item; ResetSwipe() hides it again.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using XScrollToPosition = Xamarin.Forms.ScrollToPosition;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// Every item gets its own view at each render, whereas the control virtualizes: it makes views
    /// only for the rows in sight and reuses them as it scrolls.
    /// </summary>
    public class SfListView : ContentView
    {
        static BindableProperty P<T>(string name, T def = default, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(SfListView), def, mode, propertyChanged: changed);
        static void Rerender(BindableObject b, object o, object n) => ((SfListView)b).Render();

        public static readonly BindableProperty ItemsSourceProperty = P<IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((SfListView)b).DataSource.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = P<DataTemplate>(nameof(ItemTemplate), changed: Rerender);
        public static readonly BindableProperty HeaderTemplateProperty = P<DataTemplate>(nameof(HeaderTemplate), changed: Rerender);
        public static readonly BindableProperty FooterTemplateProperty = P<DataTemplate>(nameof(FooterTemplate), changed: Rerender);
        public static readonly BindableProperty RightSwipeTemplateProperty = P<DataTemplate>(nameof(RightSwipeTemplate));
        public static readonly BindableProperty SelectionModeProperty = P(nameof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty AutoFitModeProperty = P<AutoFitMode>(nameof(AutoFitMode));
        /// <summary>
        /// Kept but never applied to the scroll view, so the scroll bar keeps the platform default
        /// whatever the value, unlike the control.
        /// </summary>
        public static readonly BindableProperty IsScrollBarVisibleProperty = P(nameof(IsScrollBarVisible), true);
        public static readonly BindableProperty FooterSizeProperty = P<double>(nameof(FooterSize));
        public static readonly BindableProperty IsBusyProperty = P<bool>(nameof(IsBusy), changed: (b, o, n) => ((SfListView)b).busy.IsVisible = ((SfListView)b).busy.IsRunning = (bool)n);
        public static readonly BindableProperty AllowSwipingProperty = P<bool>(nameof(AllowSwiping));
        /// <summary>
        /// Stored only: the header scrolls away with the items, whereas the control pins it to the
        /// top.
        /// </summary>
        public static readonly BindableProperty IsStickyHeaderProperty = P<bool>(nameof(IsStickyHeader));
        public static readonly BindableProperty ItemSpacingProperty = P<Thickness>(nameof(ItemSpacing), changed: Rerender);
        public static readonly BindableProperty LoadMoreOptionProperty = P<LoadMoreOption>(nameof(LoadMoreOption), changed: Rerender);
        /// <summary>
        /// Ignored: the Load more button always goes after the last item and before the footer.
        /// </summary>
        public static readonly BindableProperty LoadMorePositionProperty = P<LoadMorePosition>(nameof(LoadMorePosition));
        /// <summary>
        /// Ignored, as is SwipeThreshold: there is no swipe gesture here, so swipes come only from
        /// SwipeItem, and the control's slide of the item by this width is not imitated.
        /// </summary>
        public static readonly BindableProperty SwipeOffsetProperty = P<double>(nameof(SwipeOffset));
        public static readonly BindableProperty TapCommandParameterProperty = P<object>(nameof(TapCommandParameter));
        public static readonly BindableProperty SelectedItemProperty = P<object>(nameof(SelectedItem), mode: BindingMode.TwoWay, changed: (b, o, n) =>
        {
            var l = (SfListView)b;
            if (l.SelectionMode != SelectionMode.Multiple) { l.SelectedItems.Clear(); if (n != null) l.SelectedItems.Add(n); }
            if (l.SelectedItemTemplate != null) l.Render();
        });

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public double FooterSize { get => (double)GetValue(FooterSizeProperty); set => SetValue(FooterSizeProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public LoadMoreOption LoadMoreOption { get => (LoadMoreOption)GetValue(LoadMoreOptionProperty); set => SetValue(LoadMoreOptionProperty, value); }
        public LoadMorePosition LoadMorePosition { get => (LoadMorePosition)GetValue(LoadMorePositionProperty); set => SetValue(LoadMorePositionProperty, value); }
        public double SwipeOffset { get => (double)GetValue(SwipeOffsetProperty); set => SetValue(SwipeOffsetProperty, value); }
        public object TapCommandParameter { get => GetValue(TapCommandParameterProperty); set => SetValue(TapCommandParameterProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataTemplate SelectedItemTemplate { get; set; }
        /// <summary>
        /// Ignored, like HeaderSize: every view takes the height its template asks for, whereas the
        /// control gives items this fixed size unless AutoFitMode says otherwise.
        /// </summary>
        public double ItemSize { get; set; }
        public double HeaderSize { get; set; }
        public double SwipeThreshold { get; set; }
        public bool IsStickyFooter { get; set; }
        /// <summary>
        /// Ignored: the scroll view always scrolls, whereas setting this to false on the control
        /// stops the user from scrolling.
        /// </summary>
        public bool IsScrollingEnabled { get; set; } = true;
        /// <summary>
        /// Stored only: group headers get no tap handling here, whereas the control collapses or
        /// expands a group when its header is tapped.
        /// </summary>
        public bool AllowGroupExpandCollapse { get; set; }
        /// <summary>
        /// Ignored: a selected item looks different only through SelectedItemTemplate, whereas the
        /// control paints its background in this colour.
        /// </summary>
        public Color SelectionBackgroundColor { get; set; }
        public TouchGesture SelectionGesture { get; set; }
        public AccessibilityMode AccessibilityMode { get; set; }
        public object CurrentItem { get; set; }
        public object LoadMoreCommandParameter { get; set; }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public global::Syncfusion.DataSource.DataSource DataSource { get; } = new global::Syncfusion.DataSource.DataSource();

        ICommand loadMore;
        public ICommand LoadMoreCommand { get => loadMore; set { loadMore = value; Render(); } }

        LayoutBase layout = new LinearLayout();
        public LayoutBase LayoutManager { get => layout; set { layout = value; layout.ListView = this; Render(); } }

        Orientation orientation;
        public Orientation Orientation
        {
            get => orientation;
            set { orientation = value; body.Orientation = value == Orientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical; scroll.Orientation = value == Orientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical; }
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemAppearingEventArgs> ItemAppearing;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public event EventHandler<ListViewLoadedEventArgs> Loaded;
        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;
        public event EventHandler<ResetSwipeEventArgs> SwipeReset;

        readonly StackLayout body = new StackLayout { Spacing = 0 };
        readonly ActivityIndicator busy = new ActivityIndicator { IsVisible = false, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        internal readonly Control.Helpers.ExtendedScrollView scroll = new Control.Helpers.ExtendedScrollView();
        int batch;
        (DataTemplate template, View view) header, footer;
        object swiped;
        bool loaded;

        public SfListView()
        {
            layout.ListView = this;
            scroll.Content = body;
            // Raised on every scroll step with no state given, whereas the control raises it when
            // the scroll state changes and reports that state.
            scroll.Scrolled += (s, e) => ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs());
            Content = new Grid { Children = { scroll, busy } };
            DataSource.Changed += Render;
        }

        public void BatchBegin() => batch++;
        public void BatchCommit() { if (batch > 0) batch--; Render(); }
        public void RefreshView() => Render();
        public void RefreshListViewItem(int startIndex, int endIndex, bool canReload)
        {
            if (canReload) header = footer = default;
            Render();
        }
        public void ScrollTo(double offset, bool animated) => _ = Orientation == Orientation.Horizontal ? scroll.ScrollToAsync(offset, 0, animated) : scroll.ScrollToAsync(0, offset, animated);

        internal void ScrollToRow(int index, ScrollToPosition position, bool animated)
        {
            if (body.Children.Count == 0) return;
            var p = position == ScrollToPosition.Center ? XScrollToPosition.Center : position == ScrollToPosition.End ? XScrollToPosition.End : XScrollToPosition.Start;
            _ = scroll.ScrollToAsync(body.Children[Math.Max(0, Math.Min(index, body.Children.Count - 1))], p, animated);
        }

        public void TapItem(object item)
        {
            // Position is always Point.Zero here, whereas the control reports where the touch
            // landed.
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(ItemType.Record, item, Point.Zero));
            if (SelectionMode == SelectionMode.None) return;
            var changing = new ItemSelectionChangingEventArgs();
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel) return;
            bool was = SelectedItems.Contains(item);
            if (SelectionMode == SelectionMode.Multiple)
            {
                if (was) SelectedItems.Remove(item); else SelectedItems.Add(item);
                SelectedItem = was ? SelectedItems.LastOrDefault() : item;
            }
            else if (!was) SelectedItem = item;
            else if (SelectionMode == SelectionMode.SingleDeselect) SelectedItem = null;
            else return;
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
        }

        public void SwipeItem(object item)
        {
            if (!AllowSwiping) return;
            var e = new SwipeStartedEventArgs(item);
            SwipeStarted?.Invoke(this, e);
            if (e.Cancel) return;
            swiped = item;
            Render();
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs(item));
        }

        // Animated, the item slides back first: SwipeReset comes once the UI thread is free again.
        public void ResetSwipe(bool animated = true)
        {
            if (swiped == null) return;
            swiped = null;
            Render();
            if (animated) Device.BeginInvokeOnMainThread(() => SwipeReset?.Invoke(this, new ResetSwipeEventArgs()));
            else SwipeReset?.Invoke(this, new ResetSwipeEventArgs());
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (loaded || Parent == null) return;
            loaded = true;
            Loaded?.Invoke(this, new ListViewLoadedEventArgs());
        }

        View Make(DataTemplate template, object item, bool ownContext)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null && ownContext) view.BindingContext = item;
            return view;
        }

        // Like the control, a hidden list makes its views (header, items, footer) only when it is next laid out shown.
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsVisible) && IsVisible) Device.BeginInvokeOnMainThread(Render);
        }

        // Like the control, which makes its item views when it is laid out on a page: a list whose views were made
        // before it was on one makes them again once it is placed there, so their bindings see what the code
        // building it set meanwhile (AttachedFiles' commands); ItemAppearing and an automatic load are not raised again.
        bool watching, remaking;

        void WatchPlacement(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e != null && e.PropertyName != nameof(Parent)) return;
            if (sender is Element placed) placed.PropertyChanged -= WatchPlacement;
            Element top = this;
            while (top.Parent != null && !(top is Page)) top = top.Parent;
            if (!(top is Page)) top.PropertyChanged += WatchPlacement;
            else if (sender != null) { remaking = true; Render(); remaking = false; }
        }

        void Render()
        {
            if (batch > 0 || DataSource == null || !IsVisible) return;
            if (!watching) { watching = true; WatchPlacement(null, null); }
            // The header and footer are made once for their template and stay on while the items are made again, as the control keeps them.
            if (header.template != HeaderTemplate) header = (HeaderTemplate, Make(HeaderTemplate, null, false));
            if (footer.template != FooterTemplate) footer = (FooterTemplate, Make(FooterTemplate, null, false));
            foreach (View old in body.Children.Where(v => v != header.view && v != footer.view).ToList()) body.Children.Remove(old);
            if (header.view != null && !body.Children.Contains(header.view)) body.Children.Insert(0, header.view);
            if (footer.view != null && !body.Children.Contains(footer.view)) body.Children.Add(footer.view);
            int at = header.view != null ? 1 : 0;
            int span = (layout as GridLayout)?.SpanCount ?? 1;
            foreach (var group in DataSource.Groups)
            {
                if (DataSource.GroupDescriptors.Count > 0)
                    body.Children.Insert(at++, Make(GroupHeaderTemplate, group, true) ?? new Label { Text = group.Key?.ToString() });
                StackLayout row = null;
                for (int i = 0; i < group.Items.Count; i++)
                {
                    object item = group.Items[i];
                    var view = Make(SelectedItemTemplate != null && SelectedItems.Contains(item) ? SelectedItemTemplate : ItemTemplate, item, true) ?? new Label { Text = item?.ToString() };
                    view.Margin = ItemSpacing;
                    view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TapItem(item)) });
                    if (span <= 1) body.Children.Insert(at++, view);
                    else
                    {
                        if (i % span == 0) body.Children.Insert(at++, row = new StackLayout { Orientation = StackOrientation.Horizontal });
                        row.Children.Add(view);
                    }
                    if (swiped != null && Equals(item, swiped) && Make(RightSwipeTemplate, item, true) is View swipeView) body.Children.Insert(at++, swipeView);
                    if (item != null && !remaking) ItemAppearing?.Invoke(this, new ItemAppearingEventArgs(item));
                }
            }
            if (LoadMoreCommand != null && LoadMoreOption != LoadMoreOption.None)
                body.Children.Insert(at++, new Button { Text = "Load more", Command = new Command(LoadMore) });
            // Auto: the list's end is in sight (the host shows it all), so the control asks for more itself,
            // once for each length the list reaches.
            int count = DataSource.Items?.Count ?? 0;
            if (LoadMoreOption == LoadMoreOption.Auto && LoadMoreCommand != null && count != autoLoadedAt && !remaking)
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (LoadMoreCommand?.CanExecute(LoadMoreCommandParameter) != true) return;
                    autoLoadedAt = count;
                    LoadMoreCommand.Execute(LoadMoreCommandParameter);
                });
        }

        int autoLoadedAt = -1;

        void LoadMore()
        {
            if (LoadMoreCommand?.CanExecute(LoadMoreCommandParameter) == true) LoadMoreCommand.Execute(LoadMoreCommandParameter);
        }
    }
}
