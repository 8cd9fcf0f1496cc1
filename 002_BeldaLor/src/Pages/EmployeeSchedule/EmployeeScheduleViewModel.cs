/*
 * Holds the state an employee schedule screen binds to: six observable collections of schedule,
 * professional, day, hour and screen-date items, a calendar event collection, a few selection
 * values and a flag for a schedule button. Each collection property passes a newly assigned
 * collection through the base class setProperty. The add methods append to whichever collection is
 * currently assigned. Callers must assign a collection through its property before calling its add
 * method.
 */
using System;
using System.Net.Http;
using Xamarin.Forms.Internals;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Newtonsoft.Json;
using PelneRix.RemoteComponents.EmployeeSchedule;
using Xamarin.Essentials;
using Plugin.Multilingual;
using Syncfusion.SfCalendar.XForms;
using System.Windows.Input;

namespace BeldaLor.Pages.EmployeeSchedule {
    public class EmployeeScheduleViewModel : BaseViewModel {

        /// <summary>
        /// Starts null; the add methods dereference these fields, so each one needs a collection
        /// assigned through its property first.
        /// </summary>
        private ObservableCollection<EmployeeScheduleModel> _infosListMySchedule;

        private ObservableCollection<ScheduleListAvailable> _infosScheduleListAvailable;

        private ObservableCollection<ScheduleProfessionalsList> _infosScheduleProfessionalsList;

        private ObservableCollection<DaysAvailableList> _infosDaysAvailable;

        private ObservableCollection<HoursAvailableList> _infosHoursAvailable;

        private ObservableCollection<ScreenDateList> _infosScreenDateList;

		/// <summary>
		/// These underscore-prefixed members, like _dd and _mm below, are plain properties and
		/// fields, so changing them does not go through setProperty.
		/// </summary>
		public int _cdiConAgendaSaude { get; set; }

		public int _cdiAgendaSaudexProf { get; set; }

		public int _dd;

		public int _mm;

		public DateTime _selectedDate { get; set; }

		private bool _isShowBtnSchedule;


		public string _onlyHours { get; set; }

		public ObservableCollection<EmployeeScheduleModel> infosListMySchedule {
			get { return _infosListMySchedule; }
			set {
				setProperty(ref _infosListMySchedule, value);
			}
		}

		public ObservableCollection<ScheduleListAvailable> infosScheduleListAvailable {
			get { return _infosScheduleListAvailable; }
			set {
				setProperty(ref _infosScheduleListAvailable, value);
			}
		}

		public ObservableCollection<ScheduleProfessionalsList> infosScheduleProfessionalsList {
			get { return _infosScheduleProfessionalsList; }
			set {
				setProperty(ref _infosScheduleProfessionalsList, value);
			}
		}

		public ObservableCollection<DaysAvailableList> infosDaysAvailable {
			get { return _infosDaysAvailable; }
			set {
				setProperty(ref _infosDaysAvailable, value);
			}
		}

		public ObservableCollection<HoursAvailableList> infosHoursAvailable {
			get { return _infosHoursAvailable; }
			set {
				setProperty(ref _infosHoursAvailable, value);
			}
		}

		public string selectDate { get; set; }

		/// <summary>
		/// Starts as an empty collection, and Collcetion reads and writes this same field with a
		/// plain assignment, so a view bound to Collcetion is not told when the whole collection is
		/// replaced.
		/// </summary>
		public CalendarEventCollection collcetion = new CalendarEventCollection();

		public CalendarEventCollection Collcetion {
			get { return collcetion; }
			set { collcetion = value; }
		}

		public ObservableCollection<ScreenDateList> infosScreenDateList {
			get { return _infosScreenDateList; }
			set {
				setProperty(ref _infosScreenDateList, value);
			}
		}

		/// <summary>
		/// Nothing here assigns this command; it stays null until the owner sets it.
		/// </summary>
		public ICommand CalendarCellTapped { get; set; }

		/// <summary>
		/// Adds to the existing instance rather than replacing it, so setProperty is not called; a
		/// view sees the item only through the collection's own change events.
		/// </summary>
		public void addInfoListMyScheduleItem(EmployeeScheduleModel pItems) {
			infosListMySchedule.Add(pItems);
		}

		public void addInfoScheduleListAvailable(ScheduleListAvailable pItems) {
			infosScheduleListAvailable.Add(pItems);
		}

		public void addInfoScheduleProfessionalsList(ScheduleProfessionalsList pItems)
		{
			infosScheduleProfessionalsList.Add(pItems);
		}

		public void addDaysAvailableList(DaysAvailableList pItems)
		{
			infosDaysAvailable.Add(pItems);
		}

		public void addHoursAvailableList(HoursAvailableList pItems)
		{
			infosHoursAvailable.Add(pItems);
		}

		public void addInfosScreenDateList(ScreenDateList pItems)
		{
			infosScreenDateList.Add(pItems);
		}

		/// <summary>
		/// After setProperty, the setter also calls notifyPropertyChanged with the property name
		/// given explicitly.
		/// </summary>
		public bool isShowBtnSchedule {
			get { return _isShowBtnSchedule;  }
			set {
				{ setProperty(ref _isShowBtnSchedule, value); notifyPropertyChanged( "isShowBtnSchedule"); }
			}
	}
}
}
