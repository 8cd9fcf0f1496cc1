/*
 * Lets the user pick a year and month: a year selector steps between years and a horizontal
 * Syncfusion list shows the months of the year being shown. Every change of the selection goes
 * through the yearMonth bindable property, whose change callback records the shown year, rebuilds
 * the month list when that year changed, scrolls to the item and raises the change notifications
 * on the main thread. Setting scopeList with limitScope on makes updateScope copy the set into a
 * sorted array that validation, year stepping and the month list search by binary search. While
 * updateScope runs, the _updatingScope flag lets values bypass validation and forces the list to
 * be rebuilt.
 */
using PelneRix.Utils;
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Inputs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonthPicker : ContentView
    {
        public static readonly BindableProperty titleProperty = BindableProperty.Create(nameof(title), typeof(string), typeof(MonthPicker), "", BindingMode.OneWay);

        /// <summary>
        /// Validation is bypassed while updateScope runs, because the current value may not be in
        /// the new scope until it is snapped to it. The default (1, 1) fails the year range check,
        /// so a real value must be assigned, which the constructor does.
        /// </summary>
        public static readonly BindableProperty yearMonthProperty = BindableProperty.Create(nameof(yearMonth), typeof(YearMonth), typeof(MonthPicker), new YearMonth(1, 1), BindingMode.TwoWay,
            validateValue: (b, v) => ((MonthPicker)b)._updatingScope || ((MonthPicker)b).validValue((YearMonth)v),
            propertyChanged: yearMonthPropertyChanged);

        /// <summary>
        /// The change callback only fires when a different set is assigned; editing the items of
        /// the same set needs an explicit call to updateScope.
        /// </summary>
        public static readonly BindableProperty scopeListProperty = BindableProperty.Create(nameof(scopeList), typeof(ISet<YearMonth>), typeof(MonthPicker), null, BindingMode.OneWay,
            propertyChanged: (b, o, n) => ((MonthPicker)b).updateScope());

        public static readonly BindableProperty limitScopeProperty = BindableProperty.Create(nameof(limitScope), typeof(bool), typeof(MonthPicker), false, BindingMode.OneWay,
            propertyChanged: (b, o, n) => ((MonthPicker)b).updateScope());

        /// <summary>
        /// Required. Title that should be show on top of control
        /// </summary>
        public string title {
            get { return (string)GetValue(titleProperty); }
            set
            {
                SetValue(titleProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Optional. Minimum year that can be selected in this control
        /// </summary>
        public int minYear { get; private set; } = 1899;

        /// <summary>
        /// Optional. Maximum year that can be selected in this control
        /// </summary>
        public int maxYear { get; private set; } = 9999;

        /// <summary>
        /// Optional. Minimum year/month that can be selected in this control
        /// </summary>
        public YearMonth minYearMonth { get; private set; } = new YearMonth(1899, 1);

        /// <summary>
        /// Optional. Maximum year/month that can be selected in this control
        /// </summary>
        public YearMonth maxYearMonth { get; private set; } = new YearMonth(9999, 12);

        /// <summary>
        /// Selected year and month
        /// </summary>
        public YearMonth yearMonth {
            get { return ((YearMonth)GetValue(yearMonthProperty)); }
            set
            {
                YearMonth oldValue = this.yearMonth;
                // When updateScope snaps to a value equal to the current one, SetValue would raise
                // no change callback, so the else branch calls updateView itself to rebuild the
                // list for the new scope.
                if (value != oldValue)
                {
                    // A direct assignment of an invalid value throws a translated
                    // ArgumentException before SetValue is reached.
                    if (!_updatingScope && !validValue(value))
                        throw new ArgumentException(Translation.getValueFromResource("MonthPickerInvalidValue"));
                    // The property-changed callback sets _showingYear and refreshes the view, so
                    // bound changes take the same path.
                    SetValue(yearMonthProperty, value);
                }
                else if (_updatingScope)
                    updateView(value, oldValue, true);
            }
        }

        /// <summary>
        /// Optional. A set of values to be used to limit views and selection of year/month
        /// </summary>
        public ISet<YearMonth> scopeList {
            get { return ((ISet<YearMonth>)GetValue(scopeListProperty)); }
            set
            {
                if (scopeList != value)
                {
                    SetValue(scopeListProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Optional. Consider <see cref="scopeList"/>? true to enable, false to ignore
        /// </summary>
        public bool limitScope {
            get { return ((bool)GetValue(limitScopeProperty)); }
            set
            {
                if (value != limitScope)
                {
                    SetValue(limitScopeProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Event that would be triggered when Year/Month is changed
        /// </summary>
        public event YearMonthChangedEventHandler yearMonthChanged;

        /// <summary>
        /// Backing list for the month items; it is cleared and refilled in place by
        /// updateShowingList.
        /// </summary>
        private readonly ObservableCollection<YearMonth> _internalList;
        /// <summary>
        /// Year whose months are listed; the yearMonth change callback sets it to the selected
        /// year.
        /// </summary>
        private int _showingYear;
        private readonly ExtendedScrollView _scrollView;

        /// <summary>
        /// True only inside updateScope; read by validation, the yearMonth setter and updateView.
        /// </summary>
        private bool _updatingScope;
        /// <summary>
        /// Sorted copy of scopeList while limitScope is on and the set is non-empty; null
        /// otherwise.
        /// </summary>
        private YearMonth[] _scope = null;

        /// <summary>
        /// View should be updated by a list given and start with 1 and end with 12 (inclusive).
        /// Don't need to replicate content between <see cref="yearMonth"/> and this property. They are always attached.
        /// </summary>
        public IReadOnlyCollection<YearMonth> visibleItems => _internalList;

        /// <summary>
        /// Returns the scoped entry equal to pValue, else the next larger one, or the next smaller
        /// one when pDecrement is true. With scope {2020-03, 2020-07, 2021-02}, 2020-05 gives
        /// 2020-07 upward and 2020-03 downward; anything past 2021-02 gives 2021-02.
        /// </summary>
        private YearMonth findNearest(in YearMonth pValue, bool pDecrement)
        {
            YearMonth result = pValue;
            int idx = Array.BinarySearch(_scope, result);

            if (idx >= 0)
                // found
                result = _scope[idx];
            else
            {
                // The complement is the insertion point, the index of the first entry larger than
                // the value.
                idx = ~idx;
                // Past the end there is no larger entry, so the last one is used in either
                // direction.
                if (idx >= _scope.Length)
                    idx = _scope.Length - 1;
                else if (pDecrement && idx > 0)
                    --idx;
                result = _scope[idx];
            }

            return result;
        }

        /// <summary>
        /// With the scope above and 2021-02 selected, the year becomes 2020, the month 12, and
        /// findNearest downward picks 2020-07, the latest scoped month of that year or earlier.
        /// Without a scope the month is kept.
        /// </summary>
        private void decrementYear()
        {
            // The bound is checked against the shown year, not the selected value.
            if (_showingYear <= this.minYear)
                return;

            YearMonth yearMonth = this.yearMonth;

            --yearMonth.year;
            if (limitScope && _scope != null)
            {
                yearMonth.month = 12;
                yearMonth = findNearest(yearMonth, true);
            }

            this.yearMonth = yearMonth;
        }

        /// <summary>
        /// Mirrors decrementYear: January of the next year is searched upward, giving the first
        /// scoped month of that year or later.
        /// </summary>
        private void incrementYear()
        {
            if (_showingYear >= this.maxYear)
                return;

            YearMonth yearMonth = this.yearMonth;

            ++yearMonth.year;
            if (limitScope && _scope != null)
            {
                yearMonth.month = 1;
                yearMonth = findNearest(yearMonth, false);
            }

            this.yearMonth = yearMonth;
        }

        /// <summary>
        /// With a scope, only its members pass; every value must also lie in years 1899 to 9999 and
        /// months 1 to 12.
        /// </summary>
        private bool validValue(in YearMonth pValue)
        {
            bool result = true;
            if (limitScope && _scope != null)
                result = (Array.BinarySearch(_scope, pValue) >= 0);
            return result && pValue.year >= 1899 && pValue.year <= 9999
                    && pValue.month >= 1 && pValue.month <= 12;
        }

        private static void yearMonthPropertyChanged(BindableObject pBindable, object pOldValue, object pNewValue)
        {
            MonthPicker lPicker = (MonthPicker)pBindable;
            YearMonth lNewValue = (YearMonth)pNewValue;
            // Set before updateView, which compares the old year against it to decide whether the
            // list must be rebuilt.
            lPicker._showingYear = lNewValue.year;
            lPicker.updateView(lNewValue, (YearMonth)pOldValue, true);
        }
        
        private void updateView(in YearMonth pNewValue, in YearMonth pOldValue, bool pNotify)
        {
            // Moving from 2020-03 to 2020-07 keeps the list; moving to 2021-02 rebuilds it, as
            // does any call during updateScope.
            bool updateSource = (pOldValue.year != _showingYear || _updatingScope);

            // The list is only created by InitializeComponent, so calls made earlier update
            // nothing but may still notify.
            if (lstMonths != null)
            {
                // BeginInit and EndInit bracket the rebuild of the data source; the finally block
                // keeps EndInit paired even if the update throws.
                if (updateSource)
                    lstMonths.DataSource?.BeginInit();
                try
                {
                    if (updateSource)
                        updateShowingList();

                    lstMonths.CurrentItem = pNewValue;

                    yearSelector.currentValue = pNewValue.year;
                }
                finally
                {
                    if (updateSource)
                        lstMonths.DataSource?.EndInit();
                }

                lstMonths.RefreshView();
                // A value absent from the list gives -1, so row index 0 is scrolled to.
                int idx = _internalList.IndexOf(pNewValue);
                if (idx == (_internalList.Count - 1))
                {
                    // Needed. ScrollTo is not scrolling till the end
                    double lMaxWidth = _scrollView.ContentSize.Width - lstMonths.Width;

                    if (updateSource)
                        _scrollView.ScrollToAsync(lMaxWidth, 0, false);
                    else
                        lstMonths.ScrollTo(lMaxWidth, false);
                }
                else
                    lstMonths.LayoutManager.ScrollToRowIndex(idx + 1, Syncfusion.ListView.XForms.ScrollToPosition.Center, updateSource);
            }

            if (pNotify)
            {
                // Copies are needed because in parameters cannot be captured by a lambda.
                YearMonth newValue = pNewValue;
                YearMonth oldValue = pOldValue;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Exceptions from handlers are swallowed so they do not escape the posted
                    // callback.
                    try
                    {
                        OnPropertyChanged(nameof(yearMonth));
                        yearMonthChanged?.Invoke(this, new YearMonthChangedEventArgs(oldValue, newValue));
                    }
                    catch {}
                });
            }
        }

        private void yearDownClicked(object pSender, NumericSelectorUpDowArgs pE)
        {
            decrementYear();
        }

        private void yearUpClicked(object pSender, NumericSelectorUpDowArgs pE)
        {
            incrementYear();
        }

        private void monthTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            try

            {
                // Rows that are not records are ignored.
                if (pE.ItemType == ItemType.Record)
                {
                    object lRawItem = pE.ItemData;
                    if (lRawItem is YearMonth)            // Forms can use struct!
                    {
                        YearMonth YearMonth = (YearMonth)lRawItem;
                        // Goes through the setter, so an out-of-scope value throws and is shown by
                        // the catch below.
                        this.yearMonth = YearMonth;
                    }
                }
                
            }catch(Exception oEx)
            {
                ScreenUtils.showException(oEx);
            }
        }

        private void lstMonthsSelectionChanging(object pSender, ItemSelectionChangingEventArgs pE)
        {
            // The list's own selection never changes; the marked month follows yearMonth through
            // CurrentItem instead.
            pE.Cancel = true;
        }

        /// <summary>
        /// Rebuilds the scope from scopeList and limitScope, updates the year bounds and the year
        /// selector, then moves the selection into the scope.
        /// </summary>
        public void updateScope()
        {
            _updatingScope = true;
            try
            {
                int ltValue;
                // A null or empty set with limitScope on is treated like limitScope off.
                if (limitScope && scopeList != null && scopeList.Count > 0)
                {
                    _scope = new YearMonth[scopeList.Count];
                    scopeList.CopyTo(_scope, 0);
                    // Sorting is what makes the binary searches here and in other methods valid.
                    Array.Sort(_scope);

                    minYearMonth = _scope[0];
                    maxYearMonth = _scope[_scope.Length - 1];

                    this.yearSelector.minValue = ltValue = minYear = minYearMonth.year;
                    this.yearSelector.maxValue = ltValue = maxYear = maxYearMonth.year;

                    // Snaps the current value to the first scoped month at or after it, or the
                    // last one if none is later.
                    yearMonth = findNearest(yearMonth, false);
                }
                else if (_scope != null)
                {
                    // Only runs when a scope was active before; bounds return to 1899-01 through
                    // 9999-12 and the selection is kept.
                    _scope = null;
                    minYearMonth = new YearMonth(1899, 1);
                    maxYearMonth = new YearMonth(9999, 12);
                    this.yearSelector.minValue = ltValue = minYear = minYearMonth.year;
                    this.yearSelector.maxValue = ltValue = maxYear = maxYearMonth.year;
                    updateView(yearMonth, new YearMonth(1, 1), false);
                }

                // The bound properties have private setters that raise no notifications, so all
                // four are raised here.
                OnPropertyChanged(nameof(minYear));
                OnPropertyChanged(nameof(maxYear));
                OnPropertyChanged(nameof(minYearMonth));
                OnPropertyChanged(nameof(maxYearMonth));
            }
            finally
            {
                _updatingScope = false;
            }
        }

        /// <summary>
        /// With a scope, the month list holds only the scoped months of the shown year; otherwise
        /// it holds all twelve.
        /// </summary>
        private void updateShowingList()
        {
            _internalList.Clear();
            if (limitScope && _scope != null)
            {
                // Starts at the position of January of the shown year: for 2020 with the scope
                // above, index 0, adding 2020-03 and 2020-07 and stopping at 2021-02.
                int idx = Array.BinarySearch(_scope, (YearMonth)(_showingYear, 1));
                if (idx < 0)
                    idx = ~idx;
                for (; idx < _scope.Length; ++idx)
                {
                    YearMonth yearMonth = _scope[idx];
                    if (yearMonth.year == _showingYear && (yearMonth.month >= 1 && yearMonth.month <= 12))
                        _internalList.Add(yearMonth);
                    else if (yearMonth.year > _showingYear)
                        break;
                }
            }
            else
            {
                for (int i = 1; i <= 12; ++i)
                    _internalList.Add((YearMonth)(_showingYear, i));
            }
        }

        /// <summary>
        /// Move grid to first item available
        /// </summary>
        public void gotoFirst()
        {
            // With a scope this is its smallest entry; without one it is 1899-01.
            yearMonth = minYearMonth;
        }

        /// <summary>
        /// Move grid to latest item available
        /// </summary>
        public void gotoLast()
        {
            yearMonth = maxYearMonth;
        }

        private void lstMonthsLoaded(object pSender, ListViewLoadedEventArgs e)
        {
            // An old year of 1 never equals the shown year, since valid years start at 1899, so
            // the list is always rebuilt once loaded.
            updateView(yearMonth, new YearMonth(1, 1), false);
        }

        /// <summary>
        /// Default constructor of class
        /// </summary>
        public MonthPicker()
        {
            DateTime lNow = DateTime.Now;
            _showingYear = lNow.Year;

            // The list is filled with the current year's months before InitializeComponent loads
            // the XAML.
            _internalList = new ObservableCollection<YearMonth>();
            for (int i = 1; i <= 12; ++i)
                _internalList.Add((YearMonth)(_showingYear, i));

            this.title = Translation.getValueFromResource("MonthPickerDefaultTitle");

            this.InitializeComponent();

            // Only possible after InitializeComponent has created lstMonths.
            _scrollView = lstMonths.GetScrollView();

            // The current date differs from the default (1, 1), so SetValue raises the change
            // callback and the view is built for today's month.
            this.yearMonth = (YearMonth)lNow;
        }
    }
}
