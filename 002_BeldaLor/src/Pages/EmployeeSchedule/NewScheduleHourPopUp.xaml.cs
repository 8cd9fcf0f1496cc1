/*
 * Shows a popup list of the hours available for the view model's professional and selected date,
 * fetched through the schedule service, and stores the tapped hour in the shared view model before
 * closing the owning popup. The constructor sets the binding context before InitializeComponent
 * and then starts the load without awaiting it, so the list fills after the view is built. Hours
 * are copied from the service's own collection after the call, not from the returned tuple.
 */
using System;
using System.Windows.Input;

using PelneRix.RemoteComponents.EmployeeSchedule;

using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;

using Syncfusion.ListView.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.EmployeeSchedule
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewScheduleHourPopUp : ContentView
	{
		private Popup _owner;

		private EmployeeScheduleViewModel _viewModel;
		private IEmployeeScheduleService _employeeSchedule;

		public ICommand closeCommand { get; set; }

		public NewScheduleHourPopUp (Popup pOwner, EmployeeScheduleViewModel pViewModel, IEmployeeScheduleService pServices)
		{
            this._owner = pOwner;
            this._viewModel = pViewModel;
            this._employeeSchedule = pServices;

			this.BindingContext = this._viewModel;

            InitializeComponent ();

            initList();
        }


        #region Methods
        /// <summary>
        /// Both busy flags are cleared in the finally block, so they also reset when the service
        /// reports failure and the method returns early.
        /// </summary>
        private async void initList()
        {
            lstNewScheduleHourList.IsBusy = true;
            busyIndicator.IsBusy = true;

            try
			{
                // The list is replaced with an empty collection first, so a reopened popup shows
                // no earlier hours and a failed load leaves it empty.
                this._viewModel.infosHoursAvailable = new System.Collections.ObjectModel.ObservableCollection<HoursAvailableList>();

                var (resultGetHoursAvailable, returnGetHoursAvailable) = await this._employeeSchedule.getHoursAvailable(this._viewModel._cdiAgendaSaudexProf, this._viewModel._selectedDate);

                if (!resultGetHoursAvailable)
                {
                    // On failure the returned value goes to the exception screen and no hours are
                    // added.
                    ScreenUtils.showException(returnGetHoursAvailable);
                    return;
                }

                for (int i = 0; i < this._employeeSchedule.infosHoursAvailable.Count; i++)
                {
                    this._viewModel.addHoursAvailableList(this._employeeSchedule.infosHoursAvailable[i]);
                }
            }
			finally
			{
                lstNewScheduleHourList.IsBusy = false;
                busyIndicator.IsBusy = false;
            }
        }
        #endregion


        #region Events
        private void lstNewScheduleHourList_ItemTapped(Object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            HoursAvailableList vHoursAvailableList = pE.ItemData as HoursAvailableList;

            // A tap on an item of another type is ignored and the popup stays open.
            if (vHoursAvailableList != null)
            {
                // The choice goes back only through the shared view model; the popup returns
                // nothing to its owner.
                this._viewModel._cdiConAgendaSaude = vHoursAvailableList.cdiConAgendaSaude;
                this._viewModel._onlyHours = vHoursAvailableList.onlyHours;

                this._owner.closePopup();
            }
        }

        private void btnClosePopup_Tapped(Object pSender, EventArgs pE)
        {
            this._owner.closePopup();
        }
        #endregion


        #region AccessibilityExtensions
        public VisualElement getTitleElement()
        {
            // Looks up the title label by its XAML name.
            return this.FindByName<Label>("lblTitle");
        }
        #endregion
    }
}
