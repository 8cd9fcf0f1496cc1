/*
 * Shows an employee's payslips: a months strip, a salary-evolution chart, the value lines of the
 * selected payment, and PDF save or share. Choosing a process or year fetches its available dates,
 * rebuilds the months list, and loads the values of one payment. Month list, chart point and year
 * selector all lead to loadPayslipValues. _updatingValues is set while selection is changed in
 * code, so the chart's selection handler does not load a second time. The remote service is
 * created in internalInitialize and terminated in internalFinalize; every call between them goes
 * through _payslip.
 */
using PelneRix.RemoteComponents.Payslip;
using PelneRix.Utils;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinUtils.Permissions;
using PelneRix.BufferRecord;
using PelneRix.Buffer;
using PelneRix;
using BeldaLor.PlatformServices;

namespace BeldaLor.Pages.Payslip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipValues : ContentPageBase
    {
        private IPayslipService _payslip;
        private PayslipInfo _payslipValues;
        /// <summary>
        /// Process id used by the last updatePayslipForLpcProcess call; the dates query and the PDF
        /// download are both made for it.
        /// </summary>
        private int _currentLpcProcess;
        /// <summary>
        /// Process loaded at start and by the monthly button; configureLpcProcessList leaves it out
        /// of the other-payments lookup.
        /// </summary>
        private const int MONTHLY_LPC_PROCESS = 71;
        /// <summary>
        /// Value line whose details are expanded, or null when none is.
        /// </summary>
        private PayslipValuesInfo _payslipInfoTapped;
        /// <summary>
        /// Set by lstMonths_Loaded; until then selectLastIdxInMonthsList does not scroll, and the
        /// Loaded handler scrolls instead.
        /// </summary>
        private bool _monthsListLoaded;
        /// <summary>
        /// Months list's inner scroll view, used to map the list's horizontal scroll to the chart's
        /// zoom position and back.
        /// </summary>
        private readonly ExtendedScrollView _listScroll;
        private CategoryAxis _primaryChartAxis;
        private LineSeries _salaryChartLineSeries;
        /// <summary>
        /// True while a selection is being changed in code; salaryChartLineSeries_PropertyChanged
        /// then ignores chart selection changes.
        /// </summary>
        private bool _updatingValues;
        /// <summary>
        /// Set once a PDF was saved or shared, so internalFinalize adds the app rating dialog to
        /// the end tasks.
        /// </summary>
        private bool _paysliptWasSavedOrShared;

        public PayslipViewModel viewModel { get; private set; }

        public PayslipValues(string pSeverContext) : base(pSeverContext)
        {
            viewModel = new PayslipViewModel();
            InitializeComponent();
            // The templates built in code, in the places the XAML holds for them.
            Resources["dayFirstSelected"] = new DataTemplate(LoadDataTemplate);
            Resources["monthFirst"] = GenerateDataTemplate();
            Resources["monthFirstSelected"] = CreateDateItemTemplate();
            lstMonths.HeaderTemplate = leadingSpacerTemplate;
            lstMonths.FooterTemplate = trailingSpacerTemplate;
            // Each code-built template of the values list gets the list and the page as parents,
            // plus the page as root.
            object[] listParents = { lstPayslipValues, this };
            lstPayslipValues.HeaderTemplate = new DataTemplate(new SalaryCardsTemplate { root = this, parentValues = listParents }.LoadDataTemplate);
            lstPayslipValues.ItemTemplate = new DataTemplate(new PayslipValueItemTemplate { root = this, parentValues = listParents }.LoadDataTemplate);
            lstPayslipValues.FooterTemplate = new DataTemplate(new TotalsTemplate { root = this, parentValues = listParents }.LoadDataTemplate);
            lstMonths.ItemsSource = viewModel.payslipValuesDates;
            lokLpcProcess.apLookupValueChanged += lokLpcProcess_apLookupValueChanged;
            selYear.onUp += selYear_onUpOrDow;
            selYear.onDown += selYear_onUpOrDow;
            // The scroll view is taken here, once, and reused by both scroll-sync handlers.
            _listScroll = (ExtendedScrollView)SfListViewHelper.GetScrollView(lstMonths);
        }

        /// <summary>
        /// Setting SelectedDataPointIndex raises the series' PropertyChanged; callers keep
        /// _updatingValues set so that change loads nothing.
        /// </summary>
        private void syncMonthWithChart()
        {
            if (_salaryChartLineSeries != null && viewModel != null)
            {
                _salaryChartLineSeries.SelectedDataPointIndex = viewModel.dateSelectedIndex;
            }
        }

        /// <summary>
        /// Handles both year arrows: stores the new year, then reloads dates and values for the
        /// current process under the _updatingValues guard.
        /// </summary>
        private async void selYear_onUpOrDow(object pSender, NumericSelectorUpDowArgs pE)
        {
            _updatingValues = true;
            try
            {
                viewModel.selectedYear = pE.newValue;
                await updateDatesAndValues();
            }
            finally
            {
                _updatingValues = false;
            }
        }

        /// <summary>
        /// Only the other-payments lookup raises this; the chosen record's id becomes the current
        /// process and its data is loaded.
        /// </summary>
        private async void lokLpcProcess_apLookupValueChanged(object pSender, ApLookupValueChangedEventArgs pE)
        {
            await updatePayslipForLpcProcess(pE.lookupValue.id);
        }

        private void scrollMonthsListToLastIdx()
        {
            lstMonths.LayoutManager.ScrollToRowIndex(viewModel.dateSelectedIndex, true);
        }

        /// <summary>
        /// Needs a non-empty dates list, because Count - 1 is used as an index. Index, selected
        /// item and current date are all set to the last entry.
        /// </summary>
        private void selectLastIdxInMonthsList()
        {
            viewModel.currentSelectedDate = viewModel.payslipValuesDates[viewModel.payslipValuesDates.Count - 1];
            lstMonths.SelectedItem = viewModel.currentSelectedDate;
            viewModel.dateSelectedIndex = viewModel.payslipValuesDates.Count - 1;
            if (_monthsListLoaded)
            {
                scrollMonthsListToLastIdx();
            }
        }

        /// <summary>
        /// The process is stored first because updateDatesAndValues reads _currentLpcProcess. The
        /// year range comes from the server, and the view starts on its last year.
        /// </summary>
        private async Task updatePayslipForLpcProcess(int pLpcProcess)
        {
            _currentLpcProcess = pLpcProcess;
            (int firstYear, int lastYear) = await _payslip.getYearInterval(pLpcProcess);
            viewModel.firstYear = firstYear;
            viewModel.lastYear = lastYear;
            viewModel.selectedYear = lastYear;
            await updateDatesAndValues();
        }

        /// <summary>
        /// The dates request starts before the old values are cleared, so the clearing overlaps the
        /// wait.
        /// </summary>
        private async Task updateDatesAndValues()
        {
            Task<(int, List<PayslipAvailableDate> pAvailableDates)> tDates = _payslip.getAvailableDates(_currentLpcProcess, viewModel.selectedYear);
            Task tValues = null;
            clearLastPayslipInfos();
            await tDates.ConfigureAwait(true);
            // When dates exist, the values load for entry [0] of the returned list is started, but
            // not awaited yet.
            if (tDates.Result.pAvailableDates.Count > 0)
            {
                tValues = loadPayslipValues(tDates.Result.pAvailableDates[0]);
            }

            // The months list is rebuilt from _payslip.availableDates, not from the tuple above,
            // while the values load is still running; the load is awaited only after that.
            addDatesToPaymentValuesCollection();
            if (tValues != null)
                await tValues;
        }

        /// <summary>
        /// Runs on the main thread because it changes a bound collection; when any date was added,
        /// the last one is selected and shown on the chart.
        /// </summary>
        private void addDatesToPaymentValuesCollection()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                viewModel.payslipValuesDates.Clear();
                foreach (var date in _payslip.availableDates)
                {
                    viewModel.insertPayslipDates(date);
                }
                if (viewModel.payslipValuesDates.Count > 0)
                {
                    selectLastIdxInMonthsList();
                    syncMonthWithChart();
                }
            });
        }

        /// <summary>
        /// The value lines are replaced on the main thread. A PayslipValuesInfo is built per item
        /// from id, description, quantity, value, type and discount.
        /// </summary>
        private void fillPayslipValueInfoCollection(List<PayslipItemValue> pValues)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                viewModel.payslipValuesInfos.Clear();
                foreach (var value in pValues)
                {
                    viewModel.payslipValuesInfos.Add(
                        new PayslipValuesInfo(value.id, value.description, value.qty, value.value, value.type, value.discount));
                }
            });
        }

        private void clearLastPayslipInfos()
        {
            viewModel.payslipValuesInfos.Clear();
            viewModel.clearPayslipInfos();
        }

        /// <summary>
        /// Entries with paymentId zero or below load nothing and leave the current values as they
        /// are.
        /// </summary>
        private async Task loadPayslipValues(PayslipAvailableDate pDateInfo)
        {
            if (pDateInfo.paymentId > 0)
            {
                lstPayslipValues.IsBusy = true;
                try
                {
                    showOrHideFullPageActivityIndicator(true);
                    // Values and company info are requested together, and both are awaited before
                    // anything is shown.
                    var tPayslipValues = _payslip.getPayslipValues(pDateInfo.paymentId);
                    var tCompanyInfo = _payslip.getCompanyInfo();
                    await Task.WhenAll(tPayslipValues, tCompanyInfo).ConfigureAwait(true);
                    // Clearing once the results are in, with no await before the adds below, drops
                    // what any other load added, so only this payment's bases and composition remain.
                    clearLastPayslipInfos();
                    if (tPayslipValues.Result.result)
                    {
                        _payslipValues = tPayslipValues.Result.payslipInfo;
                        fillPayslipValueInfoCollection(_payslipValues.values);
                        foreach (var basis in _payslipValues.basis)
                        {
                            viewModel.payslipTaxBases.Add(new PayslipTaxBaseInfo(basis.value, basis.description));
                        }

                        // When there is any composition, entries 0, 1 and 2 go to salary, extras
                        // and discounts, so the service must give at least three.
                        if (_payslip.salaryCompositionInfo.Count > 0)
                        {
                            viewModel.salary.Add(new SalaryComposition(1, _payslip.salaryCompositionInfo[0]));
                            viewModel.extras.Add(new SalaryComposition(1, _payslip.salaryCompositionInfo[1]));
                            viewModel.discounts.Add(new SalaryComposition(1, _payslip.salaryCompositionInfo[2]));
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            showPayslipItemsValues();
                        });

                    }
                    else
                    {
                        // A failed result shows the service's message; thrown exceptions are shown
                        // by the catch below. Busy state and indicator are reset in both cases.
                        ScreenUtils.showException(tPayslipValues.Result.message);
                    }
                }
                catch (Exception pException)
                {
                    ScreenUtils.showException(pException);
                }
                finally
                {
                    lstPayslipValues.IsBusy = false;
                    showOrHideFullPageActivityIndicator(false);
                }
            }
        }

        /// <summary>
        /// Builds a two-field buffer, integer id and string description, for the lookup by walking
        /// the service's cursor until eof. Every record except the monthly process is copied;
        /// next() runs for skipped records too, so the loop always ends.
        /// </summary>
        private void configureLpcProcessList()
        {
            BindableBuffer records = new BindableBuffer();
            records.setFieldNameAndType(0, "FIELD_0", RPCFieldType.dtInteger);
            records.setFieldNameAndType(1, "FIELD_1", RPCFieldType.dtString);
            while (!_payslip.availableLpcProcess.eof)
            {
                if (MONTHLY_LPC_PROCESS != _payslip.availableLpcProcess.fieldAsInt[0])
                {
                    records.appendTypedRecord();
                    records.fieldAsInt[0] = _payslip.availableLpcProcess.fieldAsInt[0];
                    records.fieldAsString[1] = _payslip.availableLpcProcess.fieldAsString[1];
                }
                _payslip.availableLpcProcess.next();
            }
            viewModel.lpcProcessBuffer = records;
        }

        protected override bool internalInitialize()
        {
            // The full-page indicator is not hidden after initialize here; initGrid's finally
            // hides it.
            canHideActivityIndicatorAfterInitialize = false;
            // The months list stays invisible and busy until initGrid's finally shows it.
            lstMonths.Opacity = 0;
            lstMonths.IsBusy = true;
            _payslip = new PayslipRemote(App.client, "", App.client.employeeId);
            try
            {
                initGrid();
            }
            catch (Exception pException)
            {
                ScreenUtils.showException(pException);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order matters: the service is initialized, the monthly process is loaded, then the
        /// lookup list is built from the service's processes, and only then are the value lines
        /// bound. If initialization fails, the message is shown and the finally still restores the
        /// list and indicator.
        /// </summary>
        private async void initGrid()
        {
            try
            {
                var (pWasSuccess, pErrorMessage) = await _payslip.initialize().ConfigureAwait(true);
                if (!pWasSuccess)
                {
                    ScreenUtils.showException(pErrorMessage);
                    return;
                }

                await updatePayslipForLpcProcess(MONTHLY_LPC_PROCESS).ConfigureAwait(true);

                configureLpcProcessList();
                lstPayslipValues.ItemsSource = viewModel.payslipValuesInfos;
            }
            finally
            {
                lstMonths.Opacity = 1;
                lstMonths.IsBusy = false;
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Detaches the lookup handler and bound sources before finalizing the lookup. Service
        /// termination and, after a save or share, the rating dialog are added as end tasks for the
        /// caller to await.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            lokLpcProcess.apLookupValueChanged -= lokLpcProcess_apLookupValueChanged;
            lokLpcProcess.listValues = null;
            lstMonths.ItemsSource = null;
            lstPayslipValues.ItemsSource = null;
            lokLpcProcess.finalize(pEndTasks);
            pEndTasks.Add(_payslip.terminate());
            if (_paysliptWasSavedOrShared)
            {
                pEndTasks.Add(App.showAppRatingDialog());
            }
        }

        /// <summary>
        /// Toggles the tax-bases list inside the tapped bar. The open state is kept in the view
        /// model, and the arrow label switches between two icon glyphs.
        /// </summary>
        private void layCalculationsBasesBar_Tapped(object pSender, EventArgs pE)
        {
            StackLayout layout = pSender as StackLayout;
            if (layout != null)
            {
                SfListView list = layout.FindByName("lstPayslipTaxBases") as SfListView;
                if (list != null)
                {
                    list.IsVisible = !list.IsVisible;
                    viewModel.basesCalcOpened = list.IsVisible;

                    Label label = layout.FindByName("lblBasesValuesBtn") as Label;
                    if (label != null)
                    {
                        label.Text = (list.IsVisible) ? "\uf077" : "\uf078";
                    }

                    // All items are refreshed so the list redraws its rows for the changed size.
                    lstPayslipValues.RefreshListViewItem(-1, -1, false);

                    // The spoken announcement is made only with an accessibility service on and
                    // not on iOS; every other announcement on this page uses the same condition.
                    if (App.IsAccessibilityServiceIsOn() && Device.RuntimePlatform != Device.iOS)
                    {
                        App.SpeechText(string.Format("{0}", viewModel.calculationBasesTitleStatus), 1f, 1f);
                    }
                }
            }
        }

        /// <summary>
        /// The index is taken from the list's displayed items, so the chart point matches what the
        /// user sees. The guard keeps the chart's own handler from loading a second time.
        /// </summary>
        private async void lstMonths_SelectionChanged(object pSender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs pE)
        {
            _updatingValues = true;
            try
            {
                viewModel.dateSelectedIndex = lstMonths.DataSource.DisplayItems.IndexOf(lstMonths.SelectedItem);
                syncMonthWithChart();
                object item = lstMonths.SelectedItem;
                if (item is PayslipAvailableDate dateInfo)
                {
                    viewModel.currentSelectedDate = dateInfo;

                    await loadPayslipValues(viewModel.currentSelectedDate);


                    if (App.IsAccessibilityServiceIsOn() && Device.RuntimePlatform != Device.iOS)
                    {
                        // Announces the day number, the month name from the current culture's
                        // "MMMM" format, and the localized selected-state text.
                        App.SpeechText(string.Format(" {0}, {1}, {2}", dateInfo.date.Day.ToString(), new DateTime(dateInfo.date.Year, dateInfo.date.Month, dateInfo.date.Day).ToString("MMMM"), PelneRix.Utils.Translation.getValueFromResource("SelectedState")), 1f, 1f);
                    }
                }
            }
            finally
            {
                _updatingValues = false;
            }
        }

        /// <summary>
        /// Makes the values list visible on its first load only; later loads rely on the bound
        /// collection.
        /// </summary>
        private void showPayslipItemsValues()
        {
            if (!lstPayslipValues.IsVisible)
            {
                lstPayslipValues.IsVisible = true;
                lstPayslipValues.RefreshListViewItem(-1, -1, false);
            }
        }

        /// <summary>
        /// One value line expands at a time. Tapping a new line collapses the old one and expands
        /// the new one; tapping the expanded line again collapses it and clears the choice.
        /// </summary>
        private void lstPayslipValues_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            int previousIndex = -1;
            if (_payslipInfoTapped != null && _payslipInfoTapped.detailsVisible)
            {
                _payslipInfoTapped.detailsVisible = false;
                previousIndex = lstPayslipValues.DataSource.DisplayItems.IndexOf(_payslipInfoTapped);
            }

            if (pE.ItemData is PayslipValuesInfo payslipInfo)
            {
                if (payslipInfo != _payslipInfoTapped)
                {
                    _payslipInfoTapped = payslipInfo;
                    _payslipInfoTapped.detailsVisible = true;
                    previousIndex = lstPayslipValues.DataSource.DisplayItems.IndexOf(_payslipInfoTapped);
                    if (App.IsAccessibilityServiceIsOn() && Device.RuntimePlatform != Device.iOS)
                    {
                        App.SpeechText(string.Format(" {0}", _payslipInfoTapped.itemTemplatePayslipValue), 1f, 1f);
                    }
                }
                else
                {
                    _payslipInfoTapped = null;
                }
            }

            // With no line expanded, every line is fully opaque; otherwise all lines but the
            // expanded one are dimmed to 0.5.
            if (_payslipInfoTapped == null)
            {
                foreach (var payslipValueInfo in viewModel.payslipValuesInfos)
                {
                    payslipValueInfo.opacity = 1;
                }
            }
            else
            {
                foreach (var payslipValueInfo in viewModel.payslipValuesInfos)
                {
                    payslipValueInfo.opacity = (payslipValueInfo != _payslipInfoTapped) ? 0.5 : 1;
                }
            }
            Device.BeginInvokeOnMainThread(() =>
                {
                    lstPayslipValues.RefreshListViewItem(-1, previousIndex, false);
                });
        }

        /// <summary>
        /// Restyles both segment buttons and hides the lookup. Data is reloaded only when coming
        /// from the other segment, after the lookup is cleared and the net-salary card margin is
        /// reset.
        /// </summary>
        private async void MonthlyPayment_Clicked(object pSender, EventArgs pE)
        {
            btMonthlyPayment.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
            btMonthlyPayment.TextColor = (Color)Application.Current.Resources["ItemBackgroundColor"];
            btOtherPayments.BackgroundColor = (Color)Application.Current.Resources["ItemBackgroundColor"];
            btOtherPayments.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
            layLookupProcessLpc.IsVisible = false;
            if (viewModel.lastSegmentSelectionIndex != 0)
            {
                lokLpcProcess.clear(true);
                viewModel.netSalaryCardMargin = new Thickness(15, -10, 15, 20);
                await updatePayslipForLpcProcess(MONTHLY_LPC_PROCESS);

                lstPayslipValues.RefreshListViewItem(-1, -1, false);
            }
            viewModel.lastSegmentSelectionIndex = 0;

            if (App.IsAccessibilityServiceIsOn() && Device.RuntimePlatform != Device.iOS)
            {
                App.SpeechText(string.Format(" {0}, {1}", PelneRix.Utils.Translation.getValueFromResource("MonthlyPayment"), PelneRix.Utils.Translation.getValueFromResource("SelectedState")), 1f, 1f);
            }
        }

        /// <summary>
        /// Switches to other payments by emptying dates and value lines and hiding the values list;
        /// nothing loads until a process is picked in the lookup.
        /// </summary>
        private void OtherPayments_Clicked(object pSender, EventArgs pE)
        {
            btMonthlyPayment.BackgroundColor = (Color)Application.Current.Resources["ItemBackgroundColor"];
            btMonthlyPayment.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
            btOtherPayments.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
            btOtherPayments.TextColor = (Color)Application.Current.Resources["ItemBackgroundColor"];
            layLookupProcessLpc.IsVisible = true;
            viewModel.netSalaryCardMargin = new Thickness(15, 20, 15, 20);
            lstPayslipValues.IsVisible = false;
            viewModel.currentSelectedDate = null;
            viewModel.clearPayslipDates();
            clearLastPayslipInfos();
            viewModel.lastSegmentSelectionIndex = 1;

            if (App.IsAccessibilityServiceIsOn() && Device.RuntimePlatform != Device.iOS)
            {
                App.SpeechText(string.Format(" {0}, {1}", PelneRix.Utils.Translation.getValueFromResource("OtherPayments"), PelneRix.Utils.Translation.getValueFromResource("SelectedState")), 1f, 1f);
            }
        }

        /// <summary>
        /// Downloads the PDF of the selected payment for the current process and saves it through
        /// the platform save service. A name such as payment 512 gives "512_" followed by the date
        /// as eight yyyyMMdd digits. Saved is true only when the service returns a non-empty path;
        /// without storage permission, on a failed download, or on any exception, the error is
        /// shown and false is returned.
        /// </summary>
        private async Task<(bool pSaved, string pFilePath)> savePayslipFile()
        {
            try
            {
                var filePath = "";
                var saved = false;

                if (await PermissionUtil.hasStoragePermissionAsync())
                {
                    // Reads the selected date, so a null selection throws and ends in the catch
                    // below.
                    int paymentId = viewModel.currentSelectedDate.paymentId;
                    DateTime date = viewModel.currentSelectedDate.date;
                    var (pWasSuccess, pErrorMessage, pData) = await _payslip.getPdfStream(_currentLpcProcess, paymentId);
                    if (pWasSuccess)
                    {
                        filePath = await DependencyService.Get<ISaveFileService>(DependencyFetchTarget.GlobalInstance).save("Payslips",
                         $"{paymentId}_{date:yyyyMMdd}.pdf", "application/pdf", new System.IO.MemoryStream(pData));
                        saved = !string.IsNullOrEmpty(filePath);
                    }
                    else
                    {
                        ScreenUtils.showException(pErrorMessage);
                    }
                }
                else
                {
                    ScreenUtils.showException(getDisplayString("ToSaveFileMustAllowStorage"));
                }

                return (saved, filePath);
            }
            catch (Exception pException)
            {
                ScreenUtils.showException(pException);
                return (false, "");
            }
        }

        /// <summary>
        /// The inner finally hides the indicator as soon as the file step ends; the outer one hides
        /// it again if the share step throws.
        /// </summary>
        private async void btnShare_Clicked(object pSender, EventArgs pE)
        {
            try
            {
                var (pSaved, pFilePath) = (false, "");
                showOrHideFullPageActivityIndicator(true);
                try
                {
                    (pSaved, pFilePath) = await savePayslipFile().ConfigureAwait(true);
                }
                finally
                {
                    showOrHideFullPageActivityIndicator(false);
                }

                if (pSaved)
                {
                    _paysliptWasSavedOrShared = true;
                    var date = viewModel.currentSelectedDate.date;
                    // The share title joins the localized PDF title, the user's full name and the
                    // payment date in short format.
                    var title = $"{BeldaLor.Helpers.LocalizationExtension.getDisplayString("PayslipPdfTitle")} - {App.client.userFullName} - {date:d}";
                    await DependencyService.Get<IShareService>(DependencyFetchTarget.GlobalInstance).show(title, title, pFilePath);
                }
            }

            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Same save step as sharing, but the saved file is opened in a PDF viewer.
        /// </summary>
        private async void btnSave_Clicked(object pSender, EventArgs pE)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                (bool pSaved, string pFilePath) = await savePayslipFile().ConfigureAwait(true);
                if (pSaved)
                {
                    _paysliptWasSavedOrShared = true;
                    var date = viewModel.currentSelectedDate.date;
                    var title = $"{BeldaLor.Helpers.LocalizationExtension.getDisplayString("PayslipPdfTitle")} - {App.client.userFullName} - {date:d}";
                    await DependencyService.Get<ISaveFileService>(DependencyFetchTarget.GlobalInstance).view(pFilePath, "application/pdf", title);
                }
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Scrolls to the selected month once the list exists, for a selection made before the list
        /// loaded.
        /// </summary>
        private void lstMonths_Loaded(object pSender, Syncfusion.ListView.XForms.ListViewLoadedEventArgs pE)
        {
            _monthsListLoaded = true;
            scrollMonthsListToLastIdx();
        }

        /// <summary>
        /// Moves the chart to the same fraction as the list scroll: ScrollX 300 over a content
        /// width of 1200 gives ZoomPosition 0.25. The axis is only set after the chart's first
        /// SeriesRendered.
        /// </summary>
        private void lstMonths_ScrollStateChanged(object pSender, Syncfusion.ListView.XForms.ScrollStateChangedEventArgs pE)
        {
            _primaryChartAxis.ZoomPosition = (_listScroll.ScrollX) / _listScroll.ContentSize.Width;
        }

        private void sfChartSalaryEvolution_SeriesRendered(object pSender, EventArgs pE)
        {
            // The category axis is kept for the two scroll-sync handlers.
            _primaryChartAxis = (pSender as SfChart).PrimaryAxis as CategoryAxis;
        }

        /// <summary>
        /// Inverse of the list handler: ZoomPosition 0.25 with a content width of 1200 scrolls the
        /// list to 300, without animation.
        /// </summary>
        private void sfChartSalaryEvolution_Scroll(object pSender, ChartScrollEventArgs pE)
        {
            lstMonths.ScrollTo(_primaryChartAxis.ZoomPosition * _listScroll.ContentSize.Width, false);
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription when the binding
        /// context changes more than once.
        /// </summary>
        private void chartLineSeries_BindingContextChanged(object pSender, EventArgs pE)
        {
            _salaryChartLineSeries = (LineSeries)pSender;
            _salaryChartLineSeries.PropertyChanged -= salaryChartLineSeries_PropertyChanged;
            _salaryChartLineSeries.PropertyChanged += salaryChartLineSeries_PropertyChanged;
        }

        /// <summary>
        /// Reacts only to a user picking a chart point: selections made in code run with
        /// _updatingValues set, and -1 means nothing is selected. The point index is used directly
        /// in payslipValuesDates, so chart points must follow the months list order.
        /// </summary>
        private async void salaryChartLineSeries_PropertyChanged(object pSender, PropertyChangedEventArgs pE)
        {
            if (pE.PropertyName == nameof(LineSeries.SelectedDataPointIndex))
            {
                if (!_updatingValues && _salaryChartLineSeries.SelectedDataPointIndex > -1)
                {
                    viewModel.currentSelectedDate = viewModel.payslipValuesDates[_salaryChartLineSeries.SelectedDataPointIndex];
                    lstMonths.SelectedItem = viewModel.currentSelectedDate;
                    await loadPayslipValues(viewModel.currentSelectedDate);
                }
            }
        }

        /// <summary>
        /// Opens the special-funds page for the selected payment; it needs a selected date.
        /// </summary>
        private void btnSpecialFunds(object pSender, EventArgs pE)
        {
            var paymentId = viewModel.currentSelectedDate.paymentId;
            App.pushPage(new PayslipValuesSpecial(serverContext, paymentId));
        }

    }
}
