/*
 * Loads and shows the signed-in user's list of scheduled appointments and lets them open one or
 * start a new booking. internalInitialize creates one remote schedule service and starts initList,
 * which fetches the data, asks whether the new-booking button should show and copies the service's
 * list into the view model that the XAML binds to. refreshGrid reloads the same list on demand.
 * The popups for tapped items and the NewSchedule page receive that same service instance, so they
 * all work against one shared remote object.
 */
using PelneRix.RemoteComponents;
using BeldaLor.Pages.PopUp;
using BeldaLor.Pages.EmployeeSchedule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using PelneRix.RemoteComponents.EmployeeSchedule;
using Syncfusion.ListView.XForms;
using BeldaLor.Helpers;

namespace BeldaLor.Pages.EmployeeSchedule
{
    public partial class EmployeeSchedule : ContentPageBase
    {
        EmployeeScheduleViewModel _viewModel;
        IEmployeeScheduleService _employeeSchedule;
        int _isShowBtnSchedule;

        private async void initList()
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                (bool success, string message) result = await _employeeSchedule.initialize();
                if (!result.success)
                {
                    // This exact server message means the scheduling object is absent on the
                    // server, so the user is warned and sent back to the root page instead of
                    // seeing a raw error.
                    if (result.message == "object not registered on server")
                    {
                        await DisplayAlert("Warning".getDisplayString(),
                           "SchedulingNotAvailableInVersion".getDisplayString(),
                           "Close".getDisplayString());
                        await App.getNavigationPage().PopToRootAsync();
                    }
                    else ScreenUtils.showException(result.message);
                    // Returning here skips the list copy, while the finally block still hides the
                    // indicator.
                    return;
                }

                // Not awaited, so the list below is assigned without waiting for the button flag
                // to arrive.
                ShowBtnSchedule();
                _viewModel.infosListMySchedule = new ObservableCollection<EmployeeScheduleModel>(_employeeSchedule.infosListMySchedule);

            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        protected override bool internalInitialize()
        {
            // This one service instance is later passed to ScheduledItemsPopup and NewSchedule.
            _employeeSchedule = new EmployeeScheduleRemote(App.client, "");
            try
            {
                initList();
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e);
                return false;
            }

            return true;
        }

        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {

        }

        public async void refreshGrid()
        {
            showOrHideFullPageActivityIndicator(true);

            try
            {
                // The list is emptied before the fetch, so a failed fetch leaves an empty list
                // rather than stale rows.
                _viewModel.infosListMySchedule = new ObservableCollection<EmployeeScheduleModel>();
                (bool success, string message) result = await _employeeSchedule.getinfosListMySchedule();
                if (!result.success)
                {
                    ScreenUtils.showException(result.message);
                    return;
                }

                // Items are appended one at a time through the view model's add method instead of
                // replacing the collection in one step.
                for (var i=0;i< _employeeSchedule.infosListMySchedule.Count; i++)
                {
                    _viewModel.addInfoListMyScheduleItem(_employeeSchedule.infosListMySchedule[i]);
                }
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }
        public EmployeeSchedule(String pServerContext) : base(pServerContext)
        {
            _viewModel = new EmployeeScheduleViewModel();
            // The binding context is set before InitializeComponent, so bindings created while the
            // XAML loads already resolve against the view model.
            BindingContext = _viewModel;
            InitializeComponent();
            // initList hides the indicator itself in its finally block once loading ends.
            canHideActivityIndicatorAfterInitialize = false;

        }

        void lstMyScheduleEvents_ItemTapped(System.Object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            var prevItem = pE.ItemData;
            var scheduleIts = prevItem as EmployeeScheduleModel;

            // Tapped data of any other type is ignored.
            if (scheduleIts != null)
            {
                // The popup takes 95% of the main page's width and half its height. Because
                // background clicks don't close it, only the close command below dismisses it.
                Popup agendaPopup = new Popup(pSender)
                {
                    CloseWhenBackgroundIsClicked = false,
                    WidthRequest = Application.Current.MainPage.Width * 0.95,
                    HeightRequest = Application.Current.MainPage.Height * 0.5,
                    animationDuration = 300,
                    animationType = PopupAnimationType.patSlideFromBottom,
                };
                agendaPopup.contentTemplate = new DataTemplate(() =>
                {
                    // The tapped item's agenda id, description, date, time and professional are
                    // copied into the popup's own properties.
                    var cancelPopup = new ScheduledItemsPopup(agendaPopup, _employeeSchedule)
                    {

                        cdiConAgendaSaudePop = scheduleIts.cdiConAgendaSaude,
                        dssAgendaPop = scheduleIts.dssAgenda,
                        dtdDataPop = scheduleIts.dtdAgendamento,
                        dtdHoraPop = scheduleIts.dtdHrAgendamento,
                        dssProfissionalPop=scheduleIts.dssProfissional
                    };

                    cancelPopup.closeCommand = new Command(() =>
                    {
                        agendaPopup.closePopup();
                    });

                    // initialize runs only after the fields and the close command are set, so it
                    // can use them.
                    cancelPopup.initialize();

                    return cancelPopup;
                });


                agendaPopup.showPopup();
            }
        }

        void NewSchedule_Clicked(System.Object sender, System.EventArgs e)
        {
            // The new-booking page reuses the page's service rather than opening its own.
            App.pushPage(new NewSchedule("", _employeeSchedule)
            {
                Title = "NewAppointment".getDisplayString()
                   ,
            }
           , null);
        }

        public  async void ShowBtnSchedule()
        {
            // The flag is fetched first and only then copied into the view model that drives the
            // button's visibility.
            await _employeeSchedule.getShowBtnSchedule();
            _viewModel.isShowBtnSchedule = _employeeSchedule.isShowBtnSchedule;
        }

        public int isShowBtnSchedule
        {
            get =>_isShowBtnSchedule;
            set
            {
                _isShowBtnSchedule = value;
                // The change is raised by name so bindings to this page property update.
                OnPropertyChanged("isShowBtnSchedule");
            }
        }

        public ValueTuple<object, object> Value { get; }
    }

}
