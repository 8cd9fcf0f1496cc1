/*
 * Loads the schedules the service reports as available into a bound view model and opens the
 * professional-selection page for whichever entry the user taps. Initialization starts the load,
 * which fetches through the injected service, copies its results into the view model and shows the
 * full-page activity indicator while it runs.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;
using System.Collections.Generic;

using Syncfusion.ListView.XForms;
using PelneRix.RemoteComponents.EmployeeSchedule;

namespace BeldaLor.Pages.EmployeeSchedule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSchedule : ContentPageBase
    {
        private EmployeeScheduleViewModel _viewModel;
        private IEmployeeScheduleService _employeeSchedule;

        public NewSchedule(string pServerContext,
                            IEmployeeScheduleService pEmployeeSchedule) : base(pServerContext)
        {
            // The view model is set as BindingContext before InitializeComponent, so the XAML
            // bindings see it when the page loads.
            _viewModel = new EmployeeScheduleViewModel();
            _employeeSchedule = pEmployeeSchedule;
            BindingContext = _viewModel;
            InitializeComponent();
        }

        private async void initList()
        {
            try
            {
                showOrHideFullPageActivityIndicator(true);

                // Replacing the collection first means a failed fetch leaves an empty list rather
                // than earlier entries.
                _viewModel.infosScheduleListAvailable = new System.Collections.ObjectModel.ObservableCollection<ScheduleListAvailable>();

                (bool isSuccess, string message) = await _employeeSchedule.getScheduleListAvailable();
                if (!isSuccess)
                {
                    ScreenUtils.showException(message);
                    return;
                }

                // On success the service holds the results in its own list; each entry is copied
                // into the view model through addInfoScheduleListAvailable.
                for (int lCont = 0; lCont < _employeeSchedule.infosScheduleListAvailable.Count; lCont++)
                {
                    _viewModel.addInfoScheduleListAvailable(_employeeSchedule.infosScheduleListAvailable[lCont]);
                }
            }
            finally
            {
                // Runs after the copy and after the early return on failure alike.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        protected override void internalFinalize(List<Task> pEndTasks) { }

        protected override bool internalInitialize()
        {
            // Stops the base class hiding the indicator after initialization; initList hides it
            // when loading ends.
            canHideActivityIndicatorAfterInitialize = false;

            try
            {
                // Not awaited, so true is returned as soon as loading starts.
                initList();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }

            return true;
        }

        #region Events
        private void lstScheduleListAvailable_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            if (pE.ItemData is ScheduleListAvailable lInfo)
            {
                // Passes an empty server context and the tapped entry's cdiTpAgenda.
                var lPage = new NewScheduleProfessionals("", _employeeSchedule, lInfo.cdiTpAgenda);
                lPage.Title = "ChooseProfessional".getDisplayString();
                App.pushPage(lPage);
            }
        }

        #endregion
    }
}
