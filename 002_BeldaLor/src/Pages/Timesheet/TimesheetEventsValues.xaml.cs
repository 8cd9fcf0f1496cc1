/*
 * Shows one month of timesheet data: a daily balance list and a set of custom events, both fetched
 * through a remote timesheet service and held in a shared view model. internalInitialize creates
 * the service, then initGrid initializes it and hands its available dates to the month picker.
 * Filling the picker loads both data sets for the picker's current month. Later month changes
 * reload both sets, and tapping a day fetches that day's details if needed and pushes a details
 * page. internalFinalize detaches the handlers and queues the service's termination.
 */
using PelneRix.Models;
using PelneRix.RemoteComponents.Timesheet;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Pages.Scopes;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static PelneRix.Utils.EnumUtils;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetEventsValues : ContentPageBase
    {
        /// <summary>
        /// Stays null until internalInitialize runs; both load methods return false without a
        /// message while it is null.
        /// </summary>
        private ITimesheetService _timesheet;
        private readonly TimesheetViewModel _viewModel;

        public TimesheetEventsValues(string pSeverContext) : base(pSeverContext)
        {
            _viewModel = new TimesheetViewModel();

            InitializeComponent();
            // The list is bound to the view model's own collection, so the Clear and Add calls in
            // fillTimesheetInfoValues update the list directly.
            lstTimesheetEvents.ItemsSource = _viewModel.timesheetEventInfos;
            BindingContext = _viewModel;
        }

        protected override Page getScopePage()
        {
            // In the manager view, the scope page is a Focused page targeting this page; in every
            // other view the base page is used.
            if (App.client.currentView.Equals(UserViews.Manager))
            {
                return new Focused(serverContext) { targetObject = this };
            }

            return base.getScopePage();
        }

        /// <summary>
        /// The scope kept in _scope is what internalInitialize passes to TimesheetRemote, so only a
        /// scope set before initialization reaches the service.
        /// </summary>
        public override bool setScope(ScopeInfo pScope)
        {
            _viewModel.name = pScope.Name;
            _viewModel.job = pScope.Detail;
            _viewModel.image = pScope.Image;
            _scope = pScope;

            return true;
        }

        private void fillTimesheetInfoValues(TimesheetValues pValue)
        {
            _viewModel.timesheetEventInfos.Clear();

            foreach (TimesheetEventDailyValue item in pValue.dailyValues)
            {
                // The day's balance is credited minus debited totals; for example, 8.5 credited
                // and 1.0 debited gives 7.5, and more debit than credit gives a negative value.
                double balance = item.values[EventGroupType.egCreditedHours].totalValue - item.values[EventGroupType.egDebitedHours].totalValue;
                _viewModel.timesheetEventInfos.Add(new TimesheetEventInfo(item.punchId, item.date, balance));
            }

            _viewModel.monthlyValues = pValue.monthlyValues;
        }

        private void addDatesToMonthPickerCollection(List<DateTime> pDates)
        {
            // Runs on the main thread because it changes collections and a picker that the UI
            // displays.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    _viewModel.monthScope.Clear();
                    if (pDates != null)
                    {
                        foreach (DateTime item in pDates)
                        {
                            _viewModel.insertTimesheetDates(item);
                        }

                        lstMonths.updateScope();
                        lstMonths.gotoLast();
                    }
                }
                finally
                {
                    // Placed in finally so the loads still run after a failure while filling the
                    // picker, provided at least one month was inserted; null dates leave
                    // monthScope empty, so nothing loads.
                    if (_viewModel.monthScope.Count > 0)
                    {
                        // The two loads run one after the other; their results are discarded
                        // because each method already shows its own error.
                        _ = await loadTimesheetEventsInfo(lstMonths.yearMonth);
                        _ = await loadTimesheetCustomEvents(lstMonths.yearMonth);
                    }
                }
            });
        }

        private async Task<bool> loadTimesheetEventsInfo(YearMonth pDate)
        {
            if (_timesheet == null)
            {
                return false;
            }

            (bool success, string message, TimesheetValues value) = await _timesheet.getAppointmentValues(pDate.year, pDate.month).ConfigureAwait(true);

            if (success)
            {
                fillTimesheetInfoValues(value);
            }
            else
            {
                BeldaLor.Helpers.ScreenUtils.showException(message);
            }

            return success;
        }

        protected override bool internalInitialize()
        {
            // _scope here is whatever setScope stored before initialization.
            _timesheet = new TimesheetRemote(App.client, serverContext, _scope);
            _viewModel.timesheet = _timesheet;
            initGrid();

            return true;
        }

        /// <summary>
        /// async void, so the caller does not wait. On failure it shows the message and returns
        /// before the picker is touched.
        /// </summary>
        private async void initGrid()
        {
            (bool success, string message) = await _timesheet.initialize(true).ConfigureAwait(true);
            if (!success)
            {
                Helpers.ScreenUtils.showException(message);
                return;
            }

            addDatesToMonthPickerCollection(_timesheet.availableDates);
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            // Detaching these handlers stops the page from reacting to month changes or taps after
            // it is finalized.
            lstMonths.yearMonthChanged -= lstMonthsChanged;
            lstTimesheetEvents.ItemTapped -= lstTimesheetEvents_ItemTapped;

            if (_timesheet != null)
            {
                // The termination task is added to pEndTasks instead of being awaited here, so the
                // caller decides when to wait for it.
                pEndTasks.Add(_timesheet.terminate());
            }
        }

        protected override async void backToScope(object pSender, EventArgs pE)
            => await Navigation.PopAsync(true);

        private async void lstTimesheetEvents_ItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            var itemData = pE.ItemData;
            var info = itemData as TimesheetEventInfo;
            if (info != null)
            {
                // When daysInfo is already set, no request is made and the existing details are
                // shown again.
                var showDetails = info.daysInfo != null;
                if (!showDetails)
                {
                    bool success = false;
                    string message = "";
                    PelneRix.Buffer.RPCBuffer buffer = null;
                    try
                    {
                        // The indicator is hidden in finally, so it is cleared even if
                        // getDayDetails throws.
                        showOrHideFullPageActivityIndicator(true);
                        (success, message, buffer) = await _timesheet.getDayDetails(info.idPunch);
                    }
                    finally
                    {
                        showOrHideFullPageActivityIndicator(false);
                    }

                    if (success)
                    {
                        info.fillDayDetailsInfoListFromRpcBuffer(buffer);
                        showDetails = true;
                    }
                    else
                    {
                        BeldaLor.Helpers.ScreenUtils.showException(message);
                    }
                }

                if (showDetails)
                {
                    // Sets the selected day and refreshes the filtered custom events before they
                    // are passed to the details page.
                    _viewModel.DiaSelecionado = info.date;
                    _viewModel.CarregaFilterCustomEvents();
                    App.pushPage(new TimesheetDayDetails(info.daysInfo, serverContext, _viewModel.lstFilterCustomEvents) { Title = info.date.ToString(App.currentCultureInfo.DateTimeFormat.ShortDatePattern) }, null);
                }
            }
        }

        private async void lstMonthsChanged(object pSender, YearMonthChangedEventArgs pE)
        {
            if (pE.newValue != pE.oldValue)
            {
                // Skips loading when the old year is 1 or less, such as the first change from an
                // unset value; addDatesToMonthPickerCollection handles that first load.
                if (pE.oldValue.year > 1)
                {
                    showOrHideFullPageActivityIndicator(true);
                    try
                    {
                        _ = await loadTimesheetEventsInfo(pE.newValue);
                        _ = await loadTimesheetCustomEvents(pE.newValue);
                    }
                    finally
                    {
                        showOrHideFullPageActivityIndicator(false);
                    }
                }
            }

            // Runs on every change event, even when the month did not change, and flips the margin
            // between 0 and 1 so the list is laid out again.
            if (lstTimesheetEvents.Margin == 0.0)
                lstTimesheetEvents.Margin = 1.0;
            else
                lstTimesheetEvents.Margin = 0.0;
        }

        /// <summary>
        /// Same guard and error handling as loadTimesheetEventsInfo, but for the month's custom
        /// events.
        /// </summary>
        private async Task<bool> loadTimesheetCustomEvents(YearMonth pDate)
        {
            if (_timesheet == null)
            {
                return false;
            }

            bool success = false;
            string message = "";
            PelneRix.Buffer.RPCBuffer buffer = null;
            (success, message, buffer) = await _timesheet.getCustomEvents(pDate.year, pDate.month).ConfigureAwait(true);

            if (success)
            {
                fillTimesheetCustomEvents(buffer);
            }
            else
            {
                BeldaLor.Helpers.ScreenUtils.showException(message);
            }

            return success;
        }

        /// <summary>
        /// Replaces the custom event list with one item per buffer row. The row's columns are read
        /// in order 0 to 3, and the accessibility text joins the description in column 1 with the
        /// formatted value in column 2.
        /// </summary>
        private void fillTimesheetCustomEvents(PelneRix.Buffer.RPCBuffer buffer)
        {
            _viewModel.lstCustomEvents.Clear();
            // Rewinds the buffer so reading always starts at the first row, whatever position it
            // was left at.
            buffer.first();
            while (!buffer.eof)
            {
                _viewModel.lstCustomEvents.Add(new itemLstCustomEvents()
                {
                    DtdDataDia = buffer.fieldAsDateTime[0],
                    D1sEventoPonto = buffer.fieldAsString[1],
                    QtnEventoPonto = buffer.fieldAsString[2],
                    CdiEventoPonto = buffer.fieldAsInt[3],
                    QtnEventoPontoForAccessibility = buffer.fieldAsString[1] + ", " + App.GetHoraMinutoForAccessibility("", buffer.fieldAsString[2]),
                });
                // Advancing to the next row is what eventually sets eof and ends the loop.
                buffer.next();
            }
        }
    }
}
