/*
 * Shows the professionals available for one schedule type and lets the user pick one to continue
 * booking. Initialization starts an asynchronous load that asks the schedule service for the list
 * and copies the results into a fresh collection on the bound view model, with a full-page
 * activity indicator shown meanwhile. Tapping a professional records its id on that same view
 * model and opens the date page, handing over the service and view model so the selection carries
 * forward.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.RemoteComponents.EmployeeSchedule;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.EmployeeSchedule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewScheduleProfessionals : ContentPageBase
    {
        int _pCdiTpAgenda;
        EmployeeScheduleViewModel _viewModel;
        IEmployeeScheduleService _employeeSchedule;
        public NewScheduleProfessionals(string pServerContext, PelneRix.RemoteComponents.EmployeeSchedule.IEmployeeScheduleService pEmployeeSchedule, int cdiTpAgenda) : base(pServerContext)
        {
            _pCdiTpAgenda = cdiTpAgenda;
            _viewModel = new EmployeeScheduleViewModel();
            _employeeSchedule = pEmployeeSchedule;
            this.BindingContext = _viewModel;
            InitializeComponent();

        }

        private async void initList()
        {
            try
            {
                this.showOrHideFullPageActivityIndicator(true);
                // The collection is replaced before the request, so a failed load leaves an empty
                // list instead of entries from an earlier load.
                _viewModel.infosScheduleProfessionalsList = new System.Collections.ObjectModel.ObservableCollection<ScheduleProfessionalsList>();
                // Only the success flag and errors come back in the tuple; the rows are read
                // afterwards from the service's own infosScheduleProfessionalsList.
                var (success, errors) = await _employeeSchedule.getScheduleProfessionaisList(_pCdiTpAgenda);
                if (!success)
                {
                    ScreenUtils.showException(errors);
                    return;
                }

                for (int i = 0; i < _employeeSchedule.infosScheduleProfessionalsList.Count; i++)
                {
                    _viewModel.addInfoScheduleProfessionalsList(_employeeSchedule.infosScheduleProfessionalsList[i]);
                }
            }
            finally
            {
                // Runs after a full load, after the early return on errors, and on exceptions, so
                // the indicator is hidden on each of these paths.
                this.showOrHideFullPageActivityIndicator(false);
            }
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        protected override bool internalInitialize()
        {
            // initList hides the indicator itself once loading ends.
            canHideActivityIndicatorAfterInitialize = false;

            try
            {

                initList();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }

            return true;
        }

        private void lstDateScheduleList_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            var item = pE.ItemData as ScheduleProfessionalsList;
            if (item != null)
            {
                // The id goes on the shared view model, which NewScheduleDate receives, and is
                // also passed to that page directly.
                _viewModel._cdiAgendaSaudexProf = item.cdiAgendaSaudexProf;

                var translationTitle = LocalizationExtension.getDisplayString("NewScheduleDateTitle");

                var page = new NewScheduleDate("", _employeeSchedule, _viewModel, item.cdiAgendaSaudexProf) { Title = translationTitle };
                App.pushPage(page, null);
            }
        }
    }
}
