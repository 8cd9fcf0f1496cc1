/*
 * Shows a paged list of medical certificates loaded through a remote grid service, and lets the
 * user open, create or delete one. internalInitialize creates the certificate service and starts
 * initGrid, which builds the grid, binds its records to the list view and only then attaches the
 * load-more command. Refresh, page loading and delete all reuse that grid. The list view's IsBusy
 * flag is the shared guard that keeps these operations from overlapping, and each one wraps its
 * list changes in BatchBegin/BatchCommit.
 */
using PelneRix.RemoteComponents.DalriNex;
using PelneRix.RemoteComponents.MedicalCertificate;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.BufferRecord;
using Syncfusion.SfPullToRefresh.XForms;
using BeldaLor.Helpers;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SwipeEndedEventArgs = Syncfusion.ListView.XForms.SwipeEndedEventArgs;

namespace BeldaLor.Pages.MedicalCertificate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalCertificateList : ContentPageBase
    {
        #region Fields/Properties
        IDalriNexService _grid;
        IMedicalCertificateService _medicalCertificate; 
        Command<object> _loadMoreCommand;

        /// <summary>
        /// While _grid is null the lifted comparison yields false, so the page does not report an
        /// empty grid before loading starts.
        /// </summary>
        public bool isEmptyGrid => _grid?.gridRecordCount <= 0;

        /// <summary>
        /// Set by listView_SwipeEnded and read by deleteCertificate_Tapped; it is not cleared after
        /// a delete.
        /// </summary>
        BindableRecord _lastItemSwiped; 
        #endregion

        #region Constructors
        public MedicalCertificateList(string pServerContext) : base(pServerContext)
        {
            // The command exists from construction, but initGrid attaches it to the list only
            // after the grid initializes successfully.
            _loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);

            InitializeComponent();
        } 
        #endregion

        #region Public/Internal Methods
        /// <summary>
        /// Detaches the list from the grid's records and the load-more command before terminating
        /// the grid, and hands the termination task to the caller through pEndTasks.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            lstMedicalCertificate.ItemsSource = null;
            _loadMoreCommand = null;
            lstMedicalCertificate.LoadMoreCommand = null;
            pEndTasks.Add(_grid.terminate());
        }

        protected override bool internalInitialize()
        {
            _medicalCertificate = new MedicalCertificateRemote(App.client);
            initGrid();
            return true;
        }
        #endregion Public/Internal Methods

        #region Private Methods
        private void medicalCertificateItem_Tapped(object pSender, ItemTappedEventArgs pE)
        {
            if (pE.ItemData is DictionaryWrapper wrapper)
            {
                BindableRecord record = wrapper.recordOwner;

                // A habilitado value of zero or below opens the certificate read-only; for example
                // 1 opens it editable and 0 opens it disabled.
                bool isDisabled = record["habilitado"].asInteger <= 0;

                App.pushPage(new MedicalCertificatePost(string.Empty) { currentKey = record["LWF_CdiLancamentoWF"].asInteger, disabled = isDisabled }, Navigation);
            }
        }

        /// <summary>
        /// The method is async void, so callers cannot await it; the busy flag and batch mode stay
        /// on until the finally block runs.
        /// </summary>
        private async void initGrid()
        {
            lstMedicalCertificate.IsBusy = true;
            lstMedicalCertificate.BatchBegin();
            showOrHideFullPageActivityIndicator(true);

            try
            {
                _grid = new DalriNexRemote(App.client, "AtestadosMobileGrid", string.Empty)
                {
                    maxPage = 10,
                    thumbnailSize = 180
                };

                // ConfigureAwait(true) resumes on the UI context, which the list view and
                // property-change calls below require.
                var result = await _grid.initialize(true).ConfigureAwait(true);

                // Raised even when initialization fails, so bindings re-read the record count.
                OnPropertyChanged(nameof(isEmptyGrid));

                // Item1 is the success flag and Item2 the message; on failure the list stays
                // unbound and no load-more command is attached.
                if (!result.Item1)
                {
                    ScreenUtils.showException(result.Item2);
                    return;
                }

                lstMedicalCertificate.ItemsSource = _grid.recordsData.bindingSource;

                // The list passes itself as the command parameter, because loadMoreItems casts its
                // argument back to SfListView.
                lstMedicalCertificate.LoadMoreCommandParameter = lstMedicalCertificate;
                lstMedicalCertificate.LoadMoreCommand = _loadMoreCommand;
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
                lstMedicalCertificate.BatchCommit();
                lstMedicalCertificate.IsBusy = false;
            }
        }

        private async Task<bool> refreshGrid()
        {
            // Returns false without touching the UI when another operation holds the list or
            // either the page or the grid is not initialized.
            if (lstMedicalCertificate.IsBusy || !initialized || !_grid.initialized)
                return false;

            lstMedicalCertificate.IsBusy = true;
            lstMedicalCertificate.BatchBegin();
            pullToRefresh.IsRefreshing = true;

            bool success;
            string message;

            try
            {
                (success, message) = await _grid.refresh().ConfigureAwait(true);
            }
            finally
            {
                pullToRefresh.IsRefreshing = false;
                lstMedicalCertificate.BatchCommit();
                lstMedicalCertificate.IsBusy = false;
            }

            // A failure with a null message is not shown to the user.
            if (!success && message != null)
                ScreenUtils.showException(message);

            return success;
        }

        private void newCertificate_Clicked(object pSender, EventArgs pE)
        {
            // Key 0 opens the post page for a new certificate.
            App.pushPage(new MedicalCertificatePost(string.Empty) { currentKey = 0 }, null);
        }

        private async void deleteCertificate_Tapped(object pSender, EventArgs pE)
        {
            if (_lastItemSwiped == null)
                return;

            // The key is read from column 0 of the swiped record, while a tap reads it from the
            // named LWF_CdiLancamentoWF column.
            int key = _lastItemSwiped[0].asInteger;

            if (!await DisplayAlert(LocalizationExtension.getDisplayString("Warning"), LocalizationExtension.getDisplayString("ConfirmDeleteCertificate"), LocalizationExtension.getDisplayString("Yes"), LocalizationExtension.getDisplayString("Cancel")))
                return;

            showOrHideFullPageActivityIndicator(true);

            try
            {
                // The certificate service is initialized again before every delete; a failure
                // there skips deleteRecord and reaches the error message below.
                var (success, message) = await _medicalCertificate.initialize().ConfigureAwait(true);

                if (success)
                {
                    (success, message) = await _medicalCertificate.deleteRecord(key);

                    if (success)
                    {
                        // Not awaited, so the toast appears right away; the refresh is skipped if
                        // the list is busy.
                        refreshGrid();

                        ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("CertificateDeleted"));
                    }
                }

                if (!success)
                    ScreenUtils.showException(message);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void listView_SwipeEnded(object pSender, SwipeEndedEventArgs pE)
        {
            if (pE.ItemData is DictionaryWrapper wrapper)
            {
                _lastItemSwiped = wrapper.recordOwner;
            }
        }

        private bool canLoadMoreItems(object pObj)
        {
            // Paging stops once the grid reports eof or while another operation holds the list.
            return initialized && !lstMedicalCertificate.IsBusy && !_grid.eof;
        }

        private async void loadMoreItems(object pObj)
        {
            SfListView listView = pObj as SfListView;

            // The busy check is repeated because the list can invoke the command without asking
            // canLoadMoreItems first.
            if (initialized && !listView.IsBusy)
            {
                listView.IsBusy = true;
                listView.BatchBegin();

                bool success;
                string message;

                try
                {
                    (success, message) = await _grid.getNextRecord();

                    OnPropertyChanged(nameof(isEmptyGrid));
                }
                finally
                {
                    listView.BatchCommit();
                    listView.IsBusy = false;
                }

                if (!success && message != null)
                    ScreenUtils.showException(message);
            }
        }
        #endregion Private Methods

        #region Event Handlers
        private void pageMedicalCertificateList_Appearing(object pSender, EventArgs pE)
        {
            if (lstMedicalCertificate.IsBusy || !initialized)
                return;

            // Closes any open swipe item so a stale delete button is not left over the refreshed
            // rows.
            lstMedicalCertificate.ResetSwipe();
            refreshGrid();
        }

        private async void ptrRefreshing(object pSender, EventArgs pE)
        {
            // The refresh spinner has to be cleared here because the gesture already turned it on.
            if (lstMedicalCertificate.IsBusy || !initialized)
            {
                pullToRefresh.IsRefreshing = false;
                return;
            }

            lstMedicalCertificate.ResetSwipe();
            await refreshGrid().ConfigureAwait(true);
            // Also clears the spinner when refreshGrid returned early because the grid was not
            // initialized.
            pullToRefresh.IsRefreshing = false;
        } 
        #endregion
    }
}
