/*
 * Shows a paged list of employees pending approval, backed by a remote grid service, and opens an
 * approval page for a tapped employee. internalInitialize starts initGrid without awaiting it.
 * initGrid builds and initializes the grid, binds its record buffer to the list and wires the
 * load-more command. Blob data is requested as rows appear, and reaching the list's end pulls
 * further records through getNextRecord. internalFinalize unhooks the list and queues the grid's
 * termination on the caller's task list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Models;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Helpers;
using BeldaLor.Pages.Timesheet;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.Pages.Scopes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingApprove : ContentPageBase
    {
        private IDalriNexService _grid;
        private Command<object> _loadMoreCommand;
        /// <summary>
        /// Holds the first field of the first loaded record, or 0 when the grid returned no
        /// records.
        /// </summary>
        private int _detailsQueryId;

        public ApproveTimesheet targetObject { get; set; }

        public PendingApprove(string pSeverContext) : base(pSeverContext)
        {
            // The command is built before InitializeComponent, and canLoadMoreItems decides when
            // it may run.
            _loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);
            InitializeComponent();
        }

        protected override bool internalInitialize()
        {
            // initGrid runs asynchronously and hides the indicator itself in its finally block, so
            // the base page must not hide it when this method returns.
            canHideActivityIndicatorAfterInitialize = false;
            initGrid();
            return true;
        }

        public async void initGrid()
        {
            showOrHideFullPageActivityIndicator(true);
            lstEmployees.IsBusy = true;
            // BatchBegin is paired with BatchCommit in finally, so the list resumes updating even
            // when initialization fails or returns early.
            lstEmployees.BatchBegin();
            try
            {
                _grid = new DalriNexRemote(App.client, "EmployeePendingApprovaMobileGrid", serverContext)
                {
                    maxPage = 30,
                    thumbnailSize = 180
                };

                // ConfigureAwait(true) resumes on the captured context, which the following list
                // view assignments rely on.
                var (success, message) = await _grid.initialize(true).ConfigureAwait(true);
                if (!success)
                {
                    ScreenUtils.showException(string.IsNullOrEmpty(message) ? "Unidentified error" : message);
                    // Returning here still runs the finally block, so the indicator and busy state
                    // are cleared.
                    return;
                }

                lstEmployees.ItemsSource = _grid.recordsData.bindingSource;
                // The list passes itself as the parameter, and loadMoreItems casts it back to
                // SfListView.
                lstEmployees.LoadMoreCommandParameter = lstEmployees;
                lstEmployees.LoadMoreCommand = _loadMoreCommand;

                _detailsQueryId = _grid.recordsData.recordCount == 0 ? 0 : _grid.recordsData.fieldAsInt[0];
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
                lstEmployees.BatchCommit();
                lstEmployees.IsBusy = false;
            }
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemAppearing -= lstEmployees_ItemAppearing;
            lstEmployees.ItemTapped -= lstEmployees_ItemTapped;
            _loadMoreCommand = null;
            lstEmployees.LoadMoreCommand = null;
            // Termination is added to pEndTasks rather than awaited, so the caller decides when to
            // wait for it.
            pEndTasks.Add(_grid.terminate());
        }

        private void lstEmployees_ItemAppearing(object pSender, ItemAppearingEventArgs pE)
        {
            if (pE.ItemData is DictionaryWrapper wrapper)
            {
                RPCRecord record = (RPCRecord)wrapper;
                if (record.fieldCount >= 3)
                {
                    // Each row that appears asks fetchBlob for its field at index 3, so blob
                    // loading follows scrolling.
                    _grid.fetchBlob(record[3], null, null);
                }
            }
        }

        private bool canLoadMoreItems(object pObj)
        {
            // Loading is blocked until initialization finishes, while a load is running, and once
            // the grid reports end of data.
            return initialized && !lstEmployees.IsBusy && !_grid.eof;
        }

        private async void loadMoreItems(object pObj)
        {
            var listView = pObj as SfListView;
            // The same guard is checked again, since the command can run without its CanExecute
            // being consulted.
            if (initialized && !listView.IsBusy)
            {
                listView.IsBusy = true;
                listView.BatchBegin();
                bool success;
                string message;
                try
                {
                    (success, message) = await _grid.getNextRecord(true);
                }
                finally
                {
                    listView.BatchCommit();
                    listView.IsBusy = false;
                }

                // The error is shown after finally, when the list is no longer busy.
                if (!success)
                {
                    ScreenUtils.showException(string.IsNullOrEmpty(message) ? "Unidentified error" : message);
                }
            }
        }

        private void lstEmployees_ItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            if (lstEmployees.IsBusy || pE.ItemType != ItemType.Record)
                return;

            if (pE.ItemData is DictionaryWrapper wrapper)
            {
                RPCRecord record = (RPCRecord)wrapper.recordOwner;
                var data = _grid.recordsData;

                // When the target page is not initialized, a new instance of its runtime type is
                // created with this server context and linked back to this page.
                if (!targetObject.initialized)
                {
                    targetObject = (ApproveTimesheet)Activator.CreateInstance(targetObject.GetType(), new object[] { serverContext });
                    targetObject._ScopePending = this;
                }

                // Columns are found by name through fieldIndexByName, so the field order in the
                // buffer does not matter here.
                targetObject.setScope(new ScopeInfo
                {
                    Id = record[data.fieldIndexByName("CON_CdiContratado")].asInteger,
                    Detail = record[data.fieldIndexByName("CAR_D1sCargo")].asString,
                    Name = record[data.fieldIndexByName("CON_DssNome")].asString,
                    Image = record[data.fieldIndexByName("CON_DsbFoto")].asByteArray
                });
                App.pushPage(targetObject, null);
                return;
            }

            // Reached only when the tapped item is not a DictionaryWrapper.
            ScreenUtils.showException("Invalid buffer instance.");
        }
    }
}
