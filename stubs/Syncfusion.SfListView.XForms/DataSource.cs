// Stand-in for Syncfusion's data source behind SfListView.DataSource: it reads the list's ItemsSource
// (and follows its collection changes), keeps the items that Filter accepts, groups them by the first
// GroupDescriptor (KeySelector or the PropertyName property) and tells the list to redraw; BeginInit/
// EndInit hold the refresh back until the last EndInit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Syncfusion.DataSource
{
    public enum LiveDataUpdateMode { Default, AllowDataShaping }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
        public Func<object, object> KeySelector { get; set; }
        internal object KeyOf(object item) => KeySelector != null ? KeySelector(item) : item?.GetType().GetProperty(PropertyName)?.GetValue(item);
    }

    public class GroupResult
    {
        internal GroupResult(object key, IList<object> items) { Key = key; Items = items; }
        public object Key { get; }
        internal IList<object> Items { get; }
    }

    public class DataSource
    {
        IEnumerable source;
        int initDepth;
        internal event Action Changed;
        internal IList<GroupResult> Groups { get; private set; } = new List<GroupResult>();

        public DataSource() => GroupDescriptors.CollectionChanged += (s, e) => Refresh();

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
        public Predicate<object> Filter { get; set; }
        public LiveDataUpdateMode LiveDataUpdateMode { get; set; }
        public IList<object> Items { get; private set; } = new List<object>();
        public IList<object> DisplayItems { get; private set; } = new List<object>();

        internal void SetSource(IEnumerable value)
        {
            if (source is INotifyCollectionChanged oldSource) oldSource.CollectionChanged -= OnSourceChanged;
            source = value;
            if (source is INotifyCollectionChanged newSource) newSource.CollectionChanged += OnSourceChanged;
            Refresh();
        }

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        public void BeginInit() => initDepth++;
        public void EndInit() { if (initDepth > 0) initDepth--; Refresh(); }
        public void RefreshFilter() => Refresh();

        public void Refresh()
        {
            if (initDepth > 0) return;
            // Through the plain enumerator: a list that is also IEnumerable<T> of another type (PelneRix's
            // BindableBufferDataList) would otherwise give its records instead of its items.
            Items = new List<object>();
            foreach (object item in source ?? new object[0]) Items.Add(item);
            var shown = Items.Where(i => Filter == null || Filter(i)).ToList();
            var descriptor = GroupDescriptors.FirstOrDefault();
            Groups = descriptor == null
                ? new List<GroupResult> { new GroupResult(null, shown) }
                : shown.GroupBy(descriptor.KeyOf).Select(g => new GroupResult(g.Key, g.ToList())).ToList();
            DisplayItems = Groups.SelectMany(g => g.Items).ToList();
            Changed?.Invoke();
        }
    }
}
