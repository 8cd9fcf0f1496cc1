/*
 * A Xamarin.Forms page that lists employees from a remote grid service. As rows scroll into view
 * it loads more pages and requests each row's photo, it filters the list from a search box, and it
 * opens a details page when a row is tapped. Initialization creates and binds the grid
 * asynchronously, and finalization detaches the handlers and queues the grid's termination. Every
 * handler uses lstEmployees.IsBusy as a shared guard, so only one load, filter or tap runs against
 * the grid at a time.
 */
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Helpers;
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Employees
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeList : ContentPageBase
    {
        /// <summary>
        /// Remote dataset created in initGrid and used by every handler. Handlers dereference it
        /// directly and rely on the initialized or IsBusy guards to run only after it exists.
        /// </summary>
        private IDalriNexService _grid                         = null;
        private Command<object> _loadMoreCommand             = null;
        /// <summary>
        /// Taken from the first SearchBox added to the layout in stackLayout_ChildAdded, and
        /// cleared in internalFinalize.
        /// </summary>
        private CustomUIComponents.Inputs.SearchBox _searchBox = null;

        /// <summary>
        /// Read from the first int field of the reply sent during initGrid and handed to each
        /// details page. It stays 0 if initGrid fails before that reply arrives.
        /// </summary>
        private int _detailsQueryId = 0;

        // The last text typed while the list was busy, applied when the running filter ends.
        private TextChangedEventArgs _pendingSearchText = null;

        public EmployeeList(string pSeverContext)
            : base(pSeverContext)
        {
            _loadMoreCommand = new Command<object>(
                pObj => loadMoreItems(pObj), 
                pObj => canLoadMoreItems(pObj));

            InitializeComponent();
        }

        protected override bool internalInitialize()
        {
            // initGrid is async void, so this returns true before loading ends. The indicator is
            // therefore left up here and hidden in initGrid's finally block.
            canHideActivityIndicatorAfterInitialize = false;

            initGrid();

            return true;
        }

        private async void initGrid()
        {
            bool result;
            string msgResult;

            // IsBusy makes the load-more, tap and search handlers return early while the grid is
            // still being set up.
            lstEmployees.IsBusy = true;
            lstEmployees.BatchBegin();

            try
            {
                _grid = new DalriNexRemote(App.client, "ContratadosXLocalAlfaMobile", String.Empty)
                { maxPage = 30, thumbnailSize = 180 };

                (result, msgResult) = await _grid.initialize(true).ConfigureAwait(true);
                // On failure the method returns early, but the finally block still hides the
                // indicator and commits the batch. ItemsSource stays unbound and _detailsQueryId
                // stays 0.
                if (!result)
                {
                    ScreenUtils.showException(msgResult);
                    return;
                }

                // The transaction is started without awaiting it, so the list is bound while the
                // request runs. Its reply is awaited further down.
                Task<RequestPair> qryResult = App.client.transactionExecute(
                    _grid.remoteHandle,
                    1896153422,
                    new RPCBuffer(),
                    new uint[] { 1896153422 }
                );

                lstEmployees.ItemsSource = _grid.recordsData.bindingSource;

                lstEmployees.LoadMoreCommandParameter = lstEmployees;
                lstEmployees.LoadMoreCommand          = _loadMoreCommand;

                await qryResult;
                _detailsQueryId = qryResult.Result.buffer.fieldAsInt[0];
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex.Message);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);

                lstEmployees.BatchCommit();
                lstEmployees.IsBusy = false;
            }
        }

        /// <summary>
        /// Termination is added to pEndTasks rather than awaited, so the caller decides when to
        /// wait for the grid to close.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            lstEmployees.ItemsSource = null;

            lstEmployees.ItemAppearing  -= lstEmployees_ItemAppearing;
            lstEmployees.ItemTapped     -= lstEmployees_ItemTapped;
            lstEmployees.ScrollStateChanged -= lstEmployees_ScrollStateChanged;

            _loadMoreCommand         = null;
            lstEmployees.LoadMoreCommand = null;

            _searchBox.finalize(pEndTasks);
            _searchBox = null;

            pEndTasks.Add(_grid.terminate());
        }

        private void lstEmployees_ItemAppearing(object pSender, Syncfusion.ListView.XForms.ItemAppearingEventArgs pE)
        {
            // Items that are not DictionaryWrapper instances are ignored. A photo fetch is
            // requested every time a row appears.
            DictionaryWrapper record = pE.ItemData as DictionaryWrapper;
            if (record != null)
            {
                RPCRecord record2 = (RPCRecord)record;
                if (record2.fieldCount >= 3)
                {
                    _grid.fetchBlob(record2[3]); //3 = CON_DsbFoto
                }
            }
        }

        private bool canLoadMoreItems(object pObj)
        {
            // Paging stops once the grid reports eof, and it never runs while another operation
            // holds IsBusy.
            return initialized && !lstEmployees.IsBusy && !_grid.eof;
        }
        private async void loadMoreItems(object pObj)
        {
            Syncfusion.ListView.XForms.SfListView sfListView = pObj as Syncfusion.ListView.XForms.SfListView;

            // The guard is repeated because the command can be executed without its canExecute
            // check being consulted.
            if (!initialized || sfListView.IsBusy)
                return;

            sfListView.IsBusy = true;
            sfListView.BatchBegin();

            bool success;
            string msgResult;

            try
            {
                (success, msgResult) = await _grid.getNextRecord(true);
            }
            finally
            {
                sfListView.BatchCommit();
                sfListView.IsBusy = false;
            }

            // The error is shown only after the finally block has unlocked the list. A false
            // result with a null message shows nothing.
            if (!success && msgResult != null)
                ScreenUtils.showException(msgResult);
        }

        private async void lstEmployees_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            bool success;
            string msgResult;

            // Header, footer and group items are skipped, as are taps while a load or filter is
            // running.
            if (lstEmployees.IsBusy || pE.ItemType != Syncfusion.ListView.XForms.ItemType.Record)
                return;

            DictionaryWrapper record = pE.ItemData as DictionaryWrapper;
            if (record != null)
            {
                BindableRecord rec = record.recordOwner;

                showOrHideFullPageActivityIndicator(true);

                try
                {
                    // The buffer is written as key/value pairs: a field written with true is a
                    // key, and the following field written with false is its value. Here key 3
                    // carries the tapped row's index.
                    RPCBuffer qry = new RPCBuffer();
                    qry.writeIntField(true, 3);  //param idx
                    qry.writeIntField(false, rec.recordIndex);

                    RequestPair rqResult = await App.client.transactionExecute(
                        _grid.remoteHandle, 
                        1896153418,
                        qry,
                        new uint[] { 1896153418 }
                    );

                    // The returned photo is used only if the reply carries the same message id and
                    // has data. Otherwise the row's own column 3 bytes are used.
                    byte[] photo =
                        (rqResult.message == 1896153418 && rqResult.buffer.hasData) ?
                        rqResult.buffer.fieldAsByteArray[0] :
                        rec[3].asByteArray;

                    // Columns 0 to 2 are read as the id, badge and name passed to the details
                    // page.
                    int    pID    = rec[0].asInteger;
                    string pBadge = rec[1].asString;
                    string pName  = rec[2].asString;

                    App.pushPage(new PersonalData.PersonalInfo(
                        pID, pBadge, pName, photo, _detailsQueryId
                    ), null);
                }
                catch (Exception ex)
                {
                    ScreenUtils.showException(ex.Message);
                }
                finally
                {
                    await Task.Delay(100); //Zapp... ListView is still updating, wait it

                    showOrHideFullPageActivityIndicator(false);
                }
            }
            else
                ScreenUtils.showException("Invalid buffer instance.");
        }

        /// <summary>
        /// The null check is needed because the box may not have been added yet or may already be
        /// cleared by finalize.
        /// </summary>
        private void lstEmployees_ScrollStateChanged(object pSender, Syncfusion.ListView.XForms.ScrollStateChangedEventArgs pE)
        {
            _searchBox?.unfocus();
        }

        private async void srcSearch_textTyped(object pSender, TextChangedEventArgs pE)
        {
            // Typing while another filter is running is kept and applied when that filter ends.
            if (!initialized || lstEmployees.IsBusy)
            {
                // Only the latest event is kept, so text typed several times during a busy filter
                // collapses into one re-run. Text typed before initialization is dropped.
                if (initialized)
                    _pendingSearchText = pE;
                return;
            }

            lstEmployees.IsBusy = true;
            lstEmployees.BatchBegin();

            // The list is detached while the filter runs and rebound in the finally block.
            lstEmployees.ItemsSource = null;

            bool result;
            string msgResult;

            try
            {
                RPCBuffer qry = null;

                // Blank or whitespace text leaves qry null, so that null buffer is what gets
                // passed to filter.
                if (!String.IsNullOrWhiteSpace(pE.NewTextValue))
                {
                    qry = new RPCBuffer();

                    string filter = pE.NewTextValue.Trim();

                    // Each clause is written as key 0 with the field index, key 1 with the
                    // operator code and key 2 with the value, and clauses are joined by a further
                    // key 1 operator. For "ann" this gives name LIKE ann OR cargo LIKE ann.
                    qry.writeIntField(true, 0); //param idx

                    qry.writeIntField(false, _grid.recordsData.fieldIndexByName("CON_DssNome"));
                    qry.writeIntField(true, 1);    // operator
                    qry.writeByteField(false,12); // :" LIKE "
                    qry.writeIntField(true, 2);    // param idx
                    qry.writeStringField(false, filter);

                    qry.writeIntField(true, 1);    // operator
                    qry.writeByteField(false,11); // " OR "

                    qry.writeIntField(true, 0); //param idx

                    qry.writeIntField(false, _grid.recordsData.fieldIndexByName("CAR_D1sCargo"));
                    qry.writeIntField(true, 1);    // operator
                    qry.writeByteField(false,12); // :" LIKE "
                    qry.writeIntField(true, 2);    // param idx
                    qry.writeStringField(false, filter);

                    // Only text that parses as an int adds the badge clause. "42" adds an OR
                    // clause with value "42*", while "4a" does not.
                    if (int.TryParse(filter, out int badge))
                    {
                        qry.writeIntField(true, 1);    // operator
                        qry.writeByteField(false,11); // " OR "

                        qry.writeIntField(true, 0); //param idx

                        qry.writeIntField(false, _grid.recordsData.fieldIndexByName("CON_CdiContratado"));
                        qry.writeIntField(true, 1);    // operator
                        qry.writeByteField(false,8); // " = "
                        qry.writeIntField(true, 2);    // param idx
                        qry.writeStringField(false, filter + "*");
                    }
                }

                (result, msgResult) = await _grid.filter(qry, true);
            }
            finally
            {
                lstEmployees.BatchCommit();
                lstEmployees.ItemsSource = _grid.recordsData.bindingSource;
                lstEmployees.IsBusy = false;
            }

            if (!result && msgResult != null)
                ScreenUtils.showException(msgResult);

            // The pending event is cleared before re-running so that the next pass does not apply
            // it again. The re-run is async void and is not awaited.
            var lPending = _pendingSearchText;
            _pendingSearchText = null;
            if (lPending != null)
                srcSearch_textTyped(pSender, lPending);
        }

        /// <summary>
        /// Clearing sends an empty buffer, unlike blank typed text, which sends null. It is ignored
        /// while busy and leaves _pendingSearchText as it is.
        /// </summary>
        private async void srcSearch_btnClearTapped(object pSender, EventArgs pE)
        {
            if (!initialized || lstEmployees.IsBusy)
                return;

            lstEmployees.IsBusy = true;
            lstEmployees.BatchBegin();

            lstEmployees.ItemsSource = null;

            try
            {
                (bool result, string msgResult) = await _grid.filter(new RPCBuffer(), true);
                if (!result && msgResult != null)
                    ScreenUtils.showException(msgResult);
            }
            finally
            {
                lstEmployees.BatchCommit();
                lstEmployees.IsBusy = false;
                lstEmployees.ItemsSource = _grid.recordsData.bindingSource;
            }
        }

        /// <summary>
        /// Once a search box is captured, initialize is called again on every later child added to
        /// the layout, not only the first.
        /// </summary>
        private void stackLayout_ChildAdded(object pSender, ElementEventArgs pE)
        {
            if (_searchBox == null)
            {
                _searchBox = pE?.Element as CustomUIComponents.Inputs.SearchBox;
            }

            _searchBox?.initialize();
        }
    }
}
