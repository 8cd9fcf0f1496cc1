/*
 * Shows a calendar inside a popup so the user can pick a day for the employee schedule. The
 * constructor keeps the popup owner, the schedule view model and the service, builds the XAML,
 * hides inline events and binds the calendar to a small ViewModel holding the supplied event
 * collection. A tapped day is written into the shared schedule view model before the owning popup
 * closes, so the caller reads the choice after closing.
 */
using PelneRix.RemoteComponents.EmployeeSchedule;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace BeldaLor.Pages.EmployeeSchedule
{
    public partial class DatePickerEmployeeScheduleScreen : ContentView
    {
        private EmployeeScheduleViewModel _viewModel;
        private IEmployeeScheduleService _employeeSchedule;
        private readonly Pages.PopUp.Popup _owner;
        internal Command sendReceiptCommand;

        public ICommand closeCommand { get; set; }
        public ObservableCollection<ScreenDateList> collectionDatesSelections { get; private set; }

        public DatePickerEmployeeScheduleScreen(PopUp.Popup pOwner, 
            EmployeeScheduleViewModel viewModel,
            CalendarEventCollection pCollcetion, 
            IEmployeeScheduleService pServices)
        {
            _owner = pOwner;
            _employeeSchedule = pServices;
            _viewModel = viewModel;

            InitializeComponent();
            calendar.ShowInlineEvents = false;
            calendar.BindingContext = new ViewModel(pCollcetion,pOwner);
            AfterInit();
        }

        private void AfterInit()
        {
            busyIndicator.IsBusy = false;
        }

        private void Handle_OnCalendarTapped(object sender, CalendarTappedEventArgs e)
        {
            // The time part is dropped, so a tap at any hour stores midnight of that day.
            _viewModel._selectedDate = e.DateTime.Date;
            _viewModel._dd = e.DateTime.Day;
            _viewModel._mm = e.DateTime.Month;
            _owner.closePopup();
        }
        
        public VisualElement getTitleElement()
        {
            return calendar;
        }
    }


    public class ViewModel
    {
        public CalendarEventCollection Collcetion
        {
            get { return collcetion; }
            set { collcetion = value; }
        }

        public CalendarEventCollection collcetion = new CalendarEventCollection();

        public ViewModel(CalendarEventCollection availableDates,PopUp.Popup aPopup)
        {
            // This replaces the initial empty collection, so passing null leaves Collcetion null.
            Collcetion = availableDates;
        }
    }
}
