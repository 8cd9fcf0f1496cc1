// Stand-in for Syncfusion's SfCalendar in month view: a ContentView with the month's title, "<" and ">"
// buttons and one Button per day (text = day, "•" added on days of a DataSource event, AutomationId =
// yyyy-MM-dd; past days disabled unless EnableDatesInPast). A day tap raises OnCalendarTapped and runs
// TapCommand with the date.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionMode { SingleSelection }
    public enum ViewMode { MonthView }

    public class CalendarInlineEvent
    {
        public string Subject { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Color Color { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent> { }

    public class CalendarTappedEventArgs : EventArgs
    {
        public CalendarTappedEventArgs(DateTime dateTime) => DateTime = dateTime;
        public DateTime DateTime { get; }
    }

    public class SfCalendar : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(CalendarEventCollection), typeof(SfCalendar), null, propertyChanged: (b, o, n) =>
        {
            var c = (SfCalendar)b;
            if (o is CalendarEventCollection oldEvents) oldEvents.CollectionChanged -= c.OnEventsChanged;
            if (n is CalendarEventCollection newEvents) newEvents.CollectionChanged += c.OnEventsChanged;
            c.Build();
        });
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfCalendar));

        DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        bool datesInPast = true, navigationButtons = true;

        public SfCalendar() => Build();

        public CalendarEventCollection DataSource { get => (CalendarEventCollection)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public bool EnableDatesInPast { get => datesInPast; set { datesInPast = value; Build(); } }
        public bool ShowNavigationButtons { get => navigationButtons; set { navigationButtons = value; Build(); } }
        /// <summary>
        /// These settings are stored but ignored here. Only the days of the shown month appear, a
        /// tap selects nothing, and events show only as a "•" in the day's text. Syncfusion's
        /// calendar can show leading and trailing days, keeps the tapped date selected, and draws
        /// event indicators or lists a day's events inline.
        /// </summary>
        public int MaximumEventIndicatorCount { get; set; }
        public bool NavigateToMonthOnInActiveDatesSelection { get; set; }
        public bool ShowLeadingAndTrailingDays { get; set; }
        public bool ShowInlineEvents { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public ViewMode ViewMode { get; set; }
        public event EventHandler<CalendarTappedEventArgs> OnCalendarTapped;

        void OnEventsChanged(object sender, EventArgs e) => Build();

        void Move(int months) { month = month.AddMonths(months); Build(); }

        void Tap(DateTime date)
        {
            OnCalendarTapped?.Invoke(this, new CalendarTappedEventArgs(date));
            if (TapCommand?.CanExecute(date) == true) TapCommand.Execute(date);
        }

        void Build()
        {
            var days = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            int offset = (int)month.DayOfWeek;
            for (var date = month; date.Month == month.Month; date = date.AddDays(1))
            {
                var day = date;
                bool marked = DataSource?.Any(e => e.StartTime.Date <= day && day <= e.EndTime.Date) == true;
                var button = new Button { Text = day.Day + (marked ? " •" : ""), AutomationId = day.ToString("yyyy-MM-dd"), IsEnabled = datesInPast || day >= DateTime.Today, Command = new Command(() => Tap(day)) };
                int cell = offset + day.Day - 1;
                days.Children.Add(button, cell % 7, cell / 7);
            }
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Button { Text = "<", IsVisible = navigationButtons, Command = new Command(() => Move(-1)) },
                    new Label { Text = month.ToString("MMMM yyyy"), HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center },
                    new Button { Text = ">", IsVisible = navigationButtons, Command = new Command(() => Move(1)) }
                }
            };
            Content = new StackLayout { Children = { header, days } };
        }
    }
}
