/*
 * Shows a paged list of documents grouped by signature status, and lets the user open each
 * document to view it or to sign it. On initialization the page creates the remote grid and the
 * view model, then initializes the view model asynchronously. Only after that does it bind the
 * view model's data to the list, hook up load-more and add the grouping. The load-more command
 * asks the view model for the next batch. It is gated by the page's initialized flag and the
 * list's IsBusy flag, so fetches never overlap. A separate remote call fetches three boolean flags
 * that are later handed to the signing page, and row buttons navigate to a viewer or signer and
 * then collapse their expander.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Helpers;
using BeldaLor.Pages.DigitalDocuments;
using BeldaLor.PlatformServices;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Expander;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.Pages.DigitalDocuments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalDocumentList : ContentPageBase
    {
        #region constants
        internal const int PENDING_DOCUMENT_STATUS = 1;
        internal const int SIGNED_DOCUMENT_STATUS = 4;
        #endregion

        #region attributes
        DigitalDocumentListViewModel _viewModel = null;
        /// <summary>
        /// These three flags are filled from the first returned buffer's boolean fields in
        /// callGetButtons. They stay false until that call succeeds and are passed unchanged to the
        /// signing page.
        /// </summary>
        bool HidenButtonImage;
        bool HidenButtonText;
        bool HidenButtonApp;
        DigitalDocumentListItemViewModel _documentItemInfoTapped = null;
        /// <summary>
        /// Created once in the constructor, but attached to the list only after the view model
        /// initializes successfully in initGrid.
        /// </summary>
        Command<Object> _loadMoreCommand = null;
        #endregion

        #region properties
        public IDalriNexService grid { get; private set; }

        public SfListView documentListView { get => lstDigitalDocumentList; }
        #endregion

        #region event and command callbacks
        /// <summary>
        /// pObj is the list itself, because initGrid sets the list as the command parameter. The
        /// IsBusy check repeats canLoadMoreItems because the command can still be executed while an
        /// earlier fetch is pending.
        /// </summary>
        private async void loadMoreItems(Object pObj)
        {
            SfListView listView = pObj as SfListView;

            if (initialized && !listView.IsBusy)
            {
                listView.IsBusy = true;

                // BatchBegin and BatchCommit group the list updates from getNextRecord into one
                // redraw. The finally commits the batch and clears IsBusy even if the fetch
                // throws; otherwise the list would stay busy and no later load would run.
                listView.BatchBegin();

                (bool result, String message) = (false, "");

                try
                {
                    (result, message) = await _viewModel.getNextRecord();
                }
                finally
                {
                    listView.BatchCommit();
                    listView.IsBusy = false;
                }

                // A failed fetch that returns a null message shows nothing to the user.
                if (!result && message != null)
                {
                    ScreenUtils.showException(message);
                }
            }
        }

        private bool canLoadMoreItems(Object pObj)
        {
            return initialized && !lstDigitalDocumentList.IsBusy;
        }
        #endregion

        #region initialize
        public DigitalDocumentList(String pServerContext) : base(pServerContext)
        {
            _loadMoreCommand = new Command<Object>(loadMoreItems, canLoadMoreItems);

            InitializeComponent();
        }

        protected override bool internalInitialize()
        {

            // The full-page activity indicator stays visible after this method returns; initGrid
            // hides it in its finally once the asynchronous setup ends.
            canHideActivityIndicatorAfterInitialize = false;

            grid = new DalriNexRemote(App.client, "DocumentosDigitalizadosContratadoGrid", serverContext)
            {
                maxPage = 50
            };

            _viewModel = new DigitalDocumentListViewModel(App.client, "", this);

            // initGrid is async void, so this catch only sees exceptions raised before its first
            // await. Anything thrown after that point does not reach here, and true is still
            // returned.
            try
            {
                initGrid();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }
            // This call is not awaited, so initialization returns before the three button flags
            // are set.
            callGetButtons();
            return true;
        }

        private async void callGetButtons()
        {
            //Buffer do RPC
            RPCBuffer buffer = new RPCBuffer();
            // The request buffer holds the user name followed by the push ID from the platform
            // settings service.
            buffer.writeStringField(true, App.client.userName);
            buffer.writeStringField(false, DependencyService.Get<ISettingsService>().GetPushID());

            var (result, _, values, _) = await App.client.simpleTransactionExecute("DocumentosDigitalizadosContratadoGrid",
                                                                                        "",
                                                                                        new RequestPair[] { new RequestPair(1896153611u, buffer) },
                                                                                        new uint[] { 1896153611u },
                                                                                        -1);
            // Any other result leaves all three flags as they were, which is false on first load.
            if (result == ExecutionResult.reOK)
            {
                HidenButtonImage = values[0].buffer.fieldAsBool[0];
                HidenButtonText = values[0].buffer.fieldAsBool[1];
                HidenButtonApp = values[0].buffer.fieldAsBool[2];
            }
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            // The list is detached before the view model's finalize task is queued; the caller
            // waits on pEndTasks.
            lstDigitalDocumentList.ItemsSource = null;

            pEndTasks.Add(_viewModel.finalize());
        }

        [SuppressMessage("Maintainability", "CA1506: avoid excessive class coupling", Justification = "<Pending>")]
        private async void initGrid()
        {
            // Setting IsBusy blocks load-more and refreshGrid during setup, and BeginInit and
            // EndInit group the data source changes.
            lstDigitalDocumentList.IsBusy = true;

            lstDigitalDocumentList.DataSource.BeginInit();

            try
            {
                // On a false result the method returns early, but the finally still ends init,
                // clears IsBusy and hides the indicator. In that case the list has no items source
                // and no load-more command.
                if (!await _viewModel.initialize())
                {
                    return;
                }

                this.BindingContext = _viewModel;
                lstDigitalDocumentList.ItemsSource = _viewModel.documentListData?.bindingSource;
                // The list passes itself as the parameter, which loadMoreItems casts back to
                // SfListView.
                lstDigitalDocumentList.LoadMoreCommandParameter = lstDigitalDocumentList;
                lstDigitalDocumentList.LoadMoreCommand = _loadMoreCommand;

                configureListGroupDescriptor();
            }
            finally
            {
                lstDigitalDocumentList.DataSource.EndInit();
                lstDigitalDocumentList.IsBusy = false;
                showOrHideFullPageActivityIndicator(false);
            }
        }
        #endregion

        private void lstDigitalDocumentList_ItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            if (null != _documentItemInfoTapped)
                _documentItemInfoTapped.detailsVisible = false;
        }

        private void viewButon_Clicked(object pSender, EventArgs pE)
        {
            // The button's binding context is a row wrapper, and its owning record's
            // CCH_CdiConDocumento integer is the document id given to the viewer.
            App.pushPage(new DigitalDocumentViewPDF(((RPCRecord)((DictionaryWrapper)((Button)pSender).BindingContext).recordOwner)["CCH_CdiConDocumento"].asInteger), null);

            closeExpander(pSender);
        }
        /// <summary>
        /// Returns false without fetching when the list is busy or the page is not initialized yet.
        /// It also returns false after showing the message when a refresh fails with one, and true
        /// otherwise.
        /// </summary>
        private async Task<bool> refreshGrid()
        {
            if (documentListView.IsBusy || !initialized)
                return false;

            documentListView.IsBusy = true;

            (bool result, String message) = (false, "");
            try
            {
                (result, message) = await grid.refresh(false).ConfigureAwait(false);
            }
            finally
            {
                documentListView.IsBusy = false;
            }

            if (!result && message != null)
            {
                ScreenUtils.showException(message);
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Walks up the parent chain from the button and collapses only the nearest enclosing
        /// SfExpander. If there is none, nothing changes.
        /// </summary>
        private void closeExpander(object pSender)
        {
            Element element = ((Button)pSender).Parent;

            while (element != null)
            {
                if (element is SfExpander)
                {
                    ((SfExpander)element).IsExpanded = false;
                    return;
                }

                element = element.Parent;
            }
        }

        private async void signButton_Clicked(object pSender, EventArgs pE)
        {
            var record = ((DictionaryWrapper)((Button)pSender).BindingContext).recordOwner;

            // The AfterSign delegate wraps the view model's afterSignEvent, so the signer page can
            // call back into this list's view model. The three flags come from callGetButtons.
            DigitalDocumentViewAndSignPDF page = new DigitalDocumentViewAndSignPDF(((RPCRecord)record)["CCH_CdiConDocumento"].asInteger, new DigitalDocumentViewAndSignPDFViewModel.AfterSign(_viewModel.afterSignEvent), HidenButtonImage, HidenButtonText, HidenButtonApp);

            // The page's PDF setup is awaited before the push, so the page is pushed only after
            // that setup has finished.
            await page.initViewAndSignPDF();

            App.pushPage(page, null);

            closeExpander(pSender);
        }

        private void configureListGroupDescriptor()
        {
            lstDigitalDocumentList.DataSource.GroupDescriptors.Add(
                    new GroupDescriptor()
                    {
                        KeySelector = (item) =>
                        {
                            // Rows are grouped by the string value of
                            // JLI_D1sStatusAssinaturaDigDoc, so each distinct status value becomes
                            // its own group.
                            return ((RPCRecord)((DictionaryWrapper)item).recordOwner)["JLI_D1sStatusAssinaturaDigDoc"].asString;
                        }
                    }

                );

        }

        /// <summary>
        /// On toggle, the help text on lbl switches between the open and closed strings. Only one
        /// of the two chevrons is visible: the down chevron when collapsed, the up chevron when
        /// expanded.
        /// </summary>
        private void SfExpander_Expanded(object sender, ExpandedAndCollapsedEventArgs e)
        {
            SfExpander expander = (SfExpander)sender;
            Label label = expander.FindByName<Label>("lbl");
            Label lblChevron = expander.FindByName<Label>("lblChevron");
            Label lblChevronup = expander.FindByName<Label>("lblChevronup");

            if (expander != null)
            {
                AutomationProperties.SetHelpText(label, expander.IsExpanded ? getDisplayString("SemanticExpanderOpen") : getDisplayString("SemanticExpanderClose"));
                lblChevron.IsVisible = !expander.IsExpanded;
                lblChevronup.IsVisible = expander.IsExpanded ? true : false;
            }
        }

        /// <summary>
        /// Does the same toggle work as SfExpander_Expanded, but looks up the labels named
        /// lblAssinado, lblChevronAssinado and lblChevronupAssina.
        /// </summary>
        private void SfExpander_ExpandedAssinado(object sender, ExpandedAndCollapsedEventArgs e)
        {
            SfExpander expander = (SfExpander)sender;
            Label label = expander.FindByName<Label>("lblAssinado");
            Label lblChevron = expander.FindByName<Label>("lblChevronAssinado");
            Label lblChevronup = expander.FindByName<Label>("lblChevronupAssina");

            if (expander != null)
            {
                AutomationProperties.SetHelpText(label, expander.IsExpanded ? getDisplayString("SemanticExpanderOpen") : getDisplayString("SemanticExpanderClose"));
                lblChevron.IsVisible = !expander.IsExpanded;
                lblChevronup.IsVisible = expander.IsExpanded ? true : false;
            }
        }
    }
}
