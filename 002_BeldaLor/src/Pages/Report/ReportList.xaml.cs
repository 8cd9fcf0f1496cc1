using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents.Report;
using PelneRix.RemoteComponents.SpoolManager;
using PelneRix.RemoteComponents.WorkArea;
using PelneRix.Utils;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SelectionChangedEventArgs = Syncfusion.XForms.Buttons.SelectionChangedEventArgs;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;

namespace BeldaLor.Pages.Report
{
    /// <summary>
    /// List of all reports
    /// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportList : ContentPageBase
    {
        // record the downloads
        private Boolean _reportWasDownloaded;

        // view model shortcut
        public ReportListViewModel viewModel { get; }

        // scroll view control of the listview
        private ExtendedScrollView _reportsScrollView;

        //  site and unit workarea
        private WorkArea _workArea;

        // identification of report executor type of messageboard page
        public int idReportExecutorMessageBoard;

        // callMessageboard is true when called from the messageboard dashboard
        public Boolean callMessageBoard;

        /// <summary>
        /// Holds the executor opened from the notice board.
        /// </summary>
        private ReportExecutor _pageReport;

        /// <summary>
        /// standard constructor
        /// </summary>
        public ReportList(WorkArea pWorkArea) : base(pWorkArea.serverContext)
        {
            // define local info
            _workArea = pWorkArea;

            // set view model
            BindingContext = viewModel = new ReportListViewModel(App.client, pWorkArea);

            // initialize controls
            InitializeComponent();

            // get the scroll view
            _reportsScrollView = SfListViewHelper.GetScrollView(lstReports);

            // set the new resource string format
            Resources["pageCountFormat"] = viewModel.pageCountFormat;

            // capture history refresh
            viewModel.beforeReportHistoryRefresh += beforeHistoryRefresh;
            // These handlers bracket a history refresh with BeginInit and EndInit on the history
            // data source; both must stay attached as a pair or the history list stays frozen or
            // refreshes item by item.
            viewModel.afterReportHistoryRefresh += afterHistoryRefresh;
            // The view model raises this event when the page is opened from the notice board and
            // the report must start without a tap.
            viewModel.eventHandlerReportExecutorCallMessageBoard += runReportUsingNoticeBoard;
        }

        /// <summary>
        /// initialize the report list group descriptor
        /// </summary>
        private void configureListGroupDescriptor()
        {
            // group by groupName
            lstReports.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                KeySelector = (item) =>
                {
                    // The report list groups by the ARG_D1sRelatorioGrupo field of the owning
                    // RPCRecord; items that are not a DictionaryWrapper owned by an RPCRecord
                    // throw an invalid cast here.
                    return ((RPCRecord)((DictionaryWrapper)item).recordOwner)["ARG_D1sRelatorioGrupo"].asString;
                }
            });

            // group by descriptor
            lstReportsHistory.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                KeySelector = (item) =>
                {
                    // is a print file info (has already been created). It is completed then
                    if (item is PrintFileInfo)
                        return Translation.getValueFromResource("ReportsFinished");

                    // is a downloading report?
                    else if (item is DownlodingReport)
                        return Translation.getValueFromResource("ReportsDownloading");

                    // must be in generation process
                    else
                        return Translation.getValueFromResource("ReportsGenerating");
                }
            });
        }

        /// <summary>
        /// initialize the report list
        /// </summary>
        private async void initReportList()
        {
            // disable refresh of list
            lstReports.DataSource.BeginInit();

            // BeginInit was called before the try, so EndInit in finally always pairs with it,
            // even when initialize returns false or throws; otherwise the list would stay frozen
            // and never redraw.
            try
            {
                // initialize the report list
                if (!await viewModel.initialize())
                    return;
            }
            finally
            {
                // hide the activity indicator
                showOrHideFullPageActivityIndicator(false);

                // enable refresh of list
                lstReports.DataSource.EndInit();
            }
        }

        /// <summary>
        /// refresh report history
        /// </summary>
        private async void refreshReportHistory()
        {
            // show an activity indicator to the user
            showOrHideFullPageActivityIndicator(true);

            // The finally keeps the activity indicator from staying on screen if the spool refresh
            // throws.
            try
            {
                // refresh the report retrieved from the current report spool
                await viewModel.refreshSpool();
            }
            finally
            {
                // hide the activity indicator
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// before refreshing history
        /// </summary>
        private void beforeHistoryRefresh(object pSender, EventArgs pEvent)
        {
            // disable refresh of list
            lstReportsHistory.DataSource.BeginInit();
        }

        /// <summary>
        /// after refreshing history
        /// </summary>
        private void afterHistoryRefresh(object pSender, EventArgs pEvent)
        {
            // enable refresh of list
            lstReportsHistory.DataSource.EndInit();

            // refresh view
            lstReportsHistory.RefreshView();
        }

        /// <summary>
        /// internal page initialize
        /// </summary>
        protected override Boolean internalInitialize()
        {
            // customize information
            canHideActivityIndicatorAfterInitialize = false;

            // refresh page data
            initReportList();

            // assign values
            viewModel.callMessageBoard = callMessageBoard;

            // Returning true while initReportList still runs: the method is async void, so
            // initialization continues after this returns and hides the activity indicator itself,
            // which is why canHideActivityIndicatorAfterInitialize is turned off above.
            return true;
        }

        /// <summary>
        /// internal page finalization
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            // remove event handler
            viewModel.beforeReportHistoryRefresh -= beforeHistoryRefresh;
            // Each subscription made in the constructor is removed here so the view model does not
            // keep this page alive after it closes.
            viewModel.afterReportHistoryRefresh -= afterHistoryRefresh;
            viewModel.eventHandlerReportExecutorCallMessageBoard -= runReportUsingNoticeBoard;

            // remove all memory references
            // report list
            lstReports.ItemsSource = null;
            // Clearing ItemsSource and LoadMoreCommand drops the list's references to view model
            // data so they can be collected with the page.
            lstReports.LoadMoreCommand = null;
            lstReports.ItemTapped -= lstReportsItemTapped;

            // report history
            lstReportsHistory.ItemsSource = null;
            // Handlers detached here are expected to be wired in XAML, since the constructor does
            // not attach them.
            lstReportsHistory.ItemTapped -= lstReportsHistoryItemTapped;
            lstReportsHistory.SwipeStarted -= reportsHistorySwipeStarted;            

            // finish the spool manager process
            pEndTasks.Add(viewModel.finalize());

            // show the application rating dialog if a report has been downloaded
            if (_reportWasDownloaded)
            {
#pragma warning disable CS4014 // Como esta chamada não é esperada, a execução do método atual continua antes da conclusão da chamada
                // The rating dialog task is added to the end tasks instead of awaited, so
                // finalization continues and the caller awaits it together with the spool finalize
                // task.
                pEndTasks.Add(App.showAppRatingDialog());
#pragma warning restore CS4014 // Como esta chamada não é esperada, a execução do método atual continua antes da conclusão da chamada
            }
        }

        /// <summary>
        /// user tapped a report transaction
        /// </summary>
        private async void lstReportsItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            // item type is record and not a group?
            if (pE.ItemType == ItemType.Record)
            {
                // load the report based on the selected one
                ReportModel report = pE.ItemData as ReportModel;

                //// set up a taskcompletion source parameter to override the default close action
                TaskCompletionSource<Boolean> endAppTask = new TaskCompletionSource<Boolean>();

                // open the report executor and await answer
                App.pushPage(new ReportExecutor(report, viewModel.serverContext, endAppTask) { Title = report.name }, null);

                // report selectes another application?
                if (await endAppTask.Task)
                    // show the report history page (in background)
                    this.segReports.SelectedIndex = 1;

            }
        }

        /// <summary>
        /// the user tapped a tab option
        /// </summary>
        private void tabReportChanged(object pSender, SelectionChangedEventArgs pE)
        {
            // update visibility of personal info pages
            viewModel.reportListVisible = (pE.Index == 0);


            // not report tab?
            if (!viewModel.reportListVisible)
            {
                // refresh history
                refreshReportHistory();

                // start the proccess cacth
                viewModel.startProcMonitoring();
            }
            else
            {
                //stop the proccess cacth
                viewModel.stopProcMonitoring();
            }


        }

        /// <summary>
        /// user tapped a report history
        /// </summary>
        private async void lstReportsHistoryItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            // item type is record and not a group?
            if (pE.ItemType == ItemType.Record)
            {
                // retrieve the report history item type
                PrintFileInfo printItem = pE.ItemData as PrintFileInfo;

                // was the item retrieved?
                if (printItem != null)
                    // download the report and check for a successfull run
                    if (await viewModel.downloadReport(printItem, false))
                        // flag that a report was downloaded
                        _reportWasDownloaded = true;
            }
        }

        /// <summary>
        /// report history swipe started
        /// </summary>
        private void reportsHistorySwipeStarted(object pSender, SwipeStartedEventArgs pE)
        {
            // enable swipe only for print files
            ((CancelEventArgs)pE).Cancel = (!(pE.ItemData is PrintFileInfo));
        }

        /// <summary>
        /// user clicked the delete option
        /// </summary>
        private async void deleteClicked(object pSender, EventArgs pE)
        {
            // extract the current document
            BindableObject source = pSender as BindableObject;

            // Delete is raised from a control inside the swipe template, so the item is read from
            // the sender's BindingContext rather than from the list selection.
            if (source != null)
            {
                // retrieve the associated data
                Object data = source.BindingContext;

                // is a print file?
                PrintFileInfo pfi = data as PrintFileInfo;

                // Only finished print files can be deleted; swipe is cancelled for other items in
                // reportsHistorySwipeStarted, so anything else is ignored here.
                if (pfi != null)
                {
                    // let the use confirm
                    if (!await DisplayAlert(App.shortAppName, Translation.getValueFromResource("ReportsConfirmDelete", pfi.fullFileName),
                        Translation.getValueFromResource("Delete"), Translation.getValueFromResource("Cancel")))
                        return;

                    // show an activity indicator to the user
                    showOrHideFullPageActivityIndicator(true);

                    // The swipe is reset only when deleteReport returns false; on success the item
                    // is expected to leave the list, taking its swipe view with it.
                    try
                    {

                        // force swipe close if an error occurred while deleting
                        if (! await viewModel.deleteReport(pfi))
                            // close swipe
                            lstReportsHistory.ResetSwipe(true);
                    }
                    finally
                    {
                        // hide the activity indicator
                        showOrHideFullPageActivityIndicator(false);
                    }
                }
            }
        }

        /// <summary>
        /// shared clicked
        /// </summary>
        private async void shareClicked(object pSender, EventArgs pE)
        {
            // extract the current document
            BindableObject source = pSender as BindableObject;

            // Same sender-to-BindingContext lookup as delete, since share comes from the same
            // swipe template.
            if (source != null)
            {
                // retrieve the associated data
                Object data = source.BindingContext;

                // is a print file?
                PrintFileInfo pfi = data as PrintFileInfo;

                // Passing true to downloadReport asks for the share path; the swipe is reset
                // whether the download succeeded or not.
                if (pfi != null)
                {
                    // try to download the file and show the rating dialog if successfull
                    if (await viewModel.downloadReport(pfi, true))
                        // flag that a report was downloaded
                        _reportWasDownloaded = true;

                    // reset the swipe
                    lstReportsHistory.ResetSwipe(true);
                }

            }
        }

        /// <summary>
        /// run the message board report
        /// </summary>
        /// <param name="pSender"></param>
        /// <param name="pE"></param>
        private async void runReportUsingNoticeBoard(object pSender, EventArgs pE)
        {
            // look for report executor object in work area
            ObservableCollection<ReportModel> reports = new ObservableCollection<ReportModel>();

            // Scans App.employeeWorkArea, not the _workArea passed to the constructor, so the
            // notice board report is looked up among the employee's objects.
            foreach (WorkAreaChildren workareaChildrens in App.employeeWorkArea.children)
            {
                foreach (ObjectAllowed objectAllowed in workareaChildrens.objects)
                {
                    if (objectAllowed.isReport)
                    {
                        // Every report allowed in any child of the employee work area is turned
                        // into a model here; only the first whose parsed id matches
                        // idReportExecutorMessageBoard is opened below, so duplicates past the
                        // first are ignored.
                        ReportModel r = new ReportModel()
                        {
                            id = 0,
                            fixedParameters = (viewModel as ReportListViewModel).splitReportParameters(objectAllowed.additionalParameters),
                            name = objectAllowed.name
                        };
                        // Declared outside TryParse so the comparison below also sees the value
                        // TryParse leaves on failure, which is 0.
                        int id;

                        if (int.TryParse(objectAllowed.parameter, out id))
                            r.id = id;

                        // A parameter that fails to parse leaves id at 0, so such a report still
                        // matches when idReportExecutorMessageBoard is 0; r.id is set only on a
                        // successful parse.
                        if (id == idReportExecutorMessageBoard)
                            reports.Add(r);
                    }
                }

            }

            // no matching report found
            if (reports.Count == 0)
                return;

            // load the report based on the selected one
            ReportModel report = new ReportModel()
            {
                id = reports[0].id,
                fixedParameters = reports[0].fixedParameters,
                name = reports[0].name
            };

            //// set up a taskcompletion source parameter to override the default close action
            TaskCompletionSource<Boolean> endAppTask = new TaskCompletionSource<Boolean>();

            // open the report executor and await answer
            _pageReport = (new ReportExecutor(report, viewModel.serverContext, endAppTask) { Title = report.name });
            // The page is kept in _pageReport so the field holds the last executor opened from the
            // notice board; each new call overwrites it.
            App.pushPage(_pageReport, null);

            // report selectes another application?
            if (await endAppTask.Task)
                // show the report history page (in background)
                this.segReports.SelectedIndex = 1;
        }
    }
}
