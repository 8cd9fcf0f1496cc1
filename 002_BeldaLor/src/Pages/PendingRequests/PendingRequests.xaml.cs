/*
 * Shows a paged, searchable list of pending workflow entries from a remote grid, and lets the user
 * open an entry or approve it from a swipe menu. initGrid creates and initializes the grid without
 * being awaited, binds the list to the grid's record binding source and installs the load-more
 * command, which keeps fetching records until the grid reports eof. Loading more, searching,
 * refreshing and approving all reuse that one grid; most of these paths check and set the list's
 * IsBusy flag and wrap list changes in BatchBegin/BatchCommit. The swipe model ties the open menu
 * to one entry id so that buttons on other item views are ignored.
 */
using PelneRix.RemoteComponents;
using BeldaLor.Pages.FormularioWorkflow;
using Syncfusion.SfListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix;
using System.Collections.Generic;
using Syncfusion.ListView.XForms;
using BeldaLor.Helpers;
using PelneRix.RemoteComponents.Workflow;
using PelneRix.Utils;
using PelneRix.Buffer;
using BeldaLor.CustomUIComponents.Inputs;
using PelneRix.BufferRecord;
using Xamarin.CommunityToolkit.UI.Views;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;

namespace BeldaLor.Pages.PendingRequests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingRequests : ContentPageBase
    {
        /// <summary>
        /// Remote grid that owns the records shown in the list; it is assigned in initGrid and is
        /// null before that runs.
        /// </summary>
        private IWorkflowGridService _grid;

        /// <summary>
        /// Installed as the list's LoadMoreCommand in initGrid; canLoadMoreItems decides whether it
        /// can run.
        /// </summary>
        private Command<object> _loadMoreCommand;

        /// <summary>
        /// Captured by stackLayoutChildAdded when a SearchBox is added to the layout; it is
        /// unfocused on scroll and finalized with the page.
        /// </summary>
        private SearchBox _searchBox;

        /// <summary>Swipe menu model</summary>
        public PendingRequestsSwipeViewModel swipeViewModel { get; }


        /// <summary>
        /// The swipe model is assigned here because its property is get-only, and a get-only
        /// property can only be set in a constructor.
        /// </summary>
        public PendingRequests(string pSeverContext) : base(pSeverContext)
        {
            // model do swipe dos itens
            _loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);
            swipeViewModel = new PendingRequestsSwipeViewModel();

            InitializeComponent();
        }

        protected override bool internalInitialize()
        {
            // Keeps the full-page indicator up after initialization; initGrid hides it itself once
            // the grid has loaded or failed.
            canHideActivityIndicatorAfterInitialize = false;

            // initGrid is async void and is not awaited, so this returns true while the grid is
            // still loading.
            initGrid();
            return true;
        }

        private async void initGrid()
        {
            lstPendencias.IsBusy = true;
            lstPendencias.BatchBegin();

            try
            {
                // cria grid remoto
                _grid = new WorkflowGridRemote(App.client, "PendenciasWFMobileGrid");
                _grid.maxPage = 30;
                (bool success, string message) = await _grid.initialize().ConfigureAwait(true);
                // On failure the list gets no items source and no load-more command, but the
                // finally block still commits the batch, clears busy and hides the indicator.
                if (!success)
                {
                    ScreenUtils.showException(message);
                    return;
                }

                // configura fonte de itens
                lstPendencias.ItemsSource = _grid.recordsData.bindingSource;

                // continua carregando novos itens ao scrollar a lista
                lstPendencias.LoadMoreCommandParameter = lstPendencias;
                // The list passes itself as the command parameter, and loadMoreItems casts it back
                // to SfListView.
                lstPendencias.LoadMoreCommand = _loadMoreCommand;
            }
            finally
            {
                lstPendencias.BatchCommit();
                lstPendencias.IsBusy = false;
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// The grid's termination task is added to pEndTasks instead of being awaited, so the
        /// caller can wait for all end tasks together.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            // finaliza campos manuais
            lstPendencias.ItemsSource = null;
            lstPendencias.ItemTapped -= lstPendenciasItemTapped;
            lstPendencias.ScrollStateChanged -= lstPendenciasScrollStateChanged;
            lstPendencias.SwipeStarted -= lstPendenciasSwipeStarted;
            lstPendencias.SwipeReset -= lstPendenciasSwipeReset;
            _loadMoreCommand = null;
            lstPendencias.LoadMoreCommand = null;
            _searchBox.finalize(pEndTasks);
            _searchBox = null;
            pEndTasks.Add(_grid.terminate());
        }

        private bool canLoadMoreItems(object pObj)
        {
            // Loading more is allowed only after initialization, only while no other grid
            // operation holds the list busy, and only until the grid reports eof.
            return initialized && !lstPendencias.IsBusy && !_grid.eof;
        }

        private async void loadMoreItems(object pObj)
        {
            SfListView listView = pObj as SfListView;
            // The busy test is repeated here because the command can run after another operation
            // has already marked the list busy.
            if (initialized && !listView.IsBusy)
            {
                listView.IsBusy = true;
                listView.BatchBegin();

                (bool success, string? message) = default((bool success, string? message));

                // The finally block releases the list even if getNextRecord throws, and the error
                // is shown only after the list is free again.
                try
                {
                    (success, message) = await _grid.getNextRecord().ConfigureAwait(true);
                }
                finally
                {
                    listView.BatchCommit();
                    listView.IsBusy = false;
                }

                // A failure that comes with a null message is silent.
                if (!success && message != null)
                {
                    ScreenUtils.showException(message);
                }
            }
        }

        private void lstPendenciasItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            // Taps are ignored while the list is busy and on items that are not records.
            if (!lstPendencias.IsBusy && pE.ItemType == ItemType.Record && pE.ItemData is DictionaryWrapper item)
            {
                openRequest(item);
            }
        }

        private void openRequest(DictionaryWrapper pRec)
        {
            BindableRecord rec = pRec.recordOwner;
            // Passes the shared grid, the entry and form ids, the form description and refreshGrid
            // as a callback, so the details page works on the same grid and can reload this list.
            App.pushPage(new PendingRequestDetails("", _grid, rec["LWF_CdiLancamentoWF"].asInteger, rec["FWF_CdiFormularioWF"].asInteger, rec["FWF_D1SFORMULARIOWF"].asString, refreshGrid));
        }

        private void lstPendenciasScrollStateChanged(object pSender, ScrollStateChangedEventArgs pE)
        {
            // Scrolling the list takes focus away from the search box.
            _searchBox?.unfocus();
        }

        /// <summary>
        /// Each text change replaces the grid filter. Changes that arrive while the list is busy
        /// are dropped, so the applied filter can lag behind the typed text.
        /// </summary>
        private async void searchTextTyped(object pSender, TextChangedEventArgs pE)
        {
            if (initialized && !lstPendencias.IsBusy)
            {
                lstPendencias.IsBusy = true;
                lstPendencias.BatchBegin();
                (bool success, string? message) = default((bool success, string? message));

                try
                {
                    // Empty or whitespace-only text leaves buff null, and that null is passed to
                    // filter.
                    RPCBuffer? buff = null;

                    // constrói query se a busca nao for vazia
                    if (!string.IsNullOrWhiteSpace(pE.NewTextValue))
                    {
                        // Each condition is written as a run of fields: logic, field index, search
                        // mode, value type, direction and value. For "123" this writes three
                        // conditions: description begins with "123", OR reference begins with
                        // "123", OR entry id matched with "123*". For "abc" only the first two are
                        // written.
                        buff = new RPCBuffer();

                        string txtFilter = pE.NewTextValue.Trim();

                        // filtro no title ou na referencia
                        buff.writeIntField(true, (int)ComparisonLogic.And);
                        // The first condition writes its field index directly, while the later OR
                        // conditions are preceded by an Index marker and SearchIndex.UsingIndex.
                        buff.writeIntField(false, _grid.recordsData.fieldIndexByName("FWF_D1SFORMULARIOWF"));
                        buff.writeIntField(true, (int)SearchMode.BeginsWith);
                        buff.writeByteField(false, (byte)BufferTypes.String);
                        buff.writeIntField(true, (int)SearchDirection.OnRightSide);
                        buff.writeStringField(false, txtFilter);
                        buff.writeIntField(true, (int)ComparisonLogic.Or);
                        buff.writeByteField(false, (byte)BufferTypes.Index);
                        buff.writeIntField(true, (int)SearchIndex.UsingIndex);
                        buff.writeIntField(false, _grid.recordsData.fieldIndexByName("LWF_DssReferencia"));
                        buff.writeIntField(true, (int)SearchMode.BeginsWith);
                        buff.writeByteField(false, (byte)BufferTypes.String);
                        buff.writeIntField(true, (int)SearchDirection.OnRightSide);
                        buff.writeStringField(false, txtFilter);

                        // busca no campo do lançamento caso a string digitada seja um inteiro válido
                        if (int.TryParse(txtFilter, out _))
                        {
                            // This condition is added only when the text parses as an int. For
                            // example, "42" adds an entry id condition with value "42*", while
                            // "4a" does not.
                            buff.writeIntField(true, (int)ComparisonLogic.Or);
                            buff.writeByteField(false, (byte)BufferTypes.Index);
                            buff.writeIntField(true, (int)SearchIndex.UsingIndex);
                            buff.writeIntField(false, _grid.recordsData.fieldIndexByName("LWF_CdiLancamentoWF"));
                            buff.writeIntField(true, (int)SearchMode.BeginsWith);
                            buff.writeByteField(false, (byte)BufferTypes.Integer);
                            buff.writeIntField(true, (int)SearchDirection.OnRightSide);
                            buff.writeStringField(false, txtFilter + "*");
                        }
                    }

                    // realiza filtro
                    (success, message) = await _grid.filter(buff).ConfigureAwait(true);
                }
                finally
                {
                    lstPendencias.BatchCommit();
                    lstPendencias.IsBusy = false;
                }

                if (!success && message != null)
                {
                    ScreenUtils.showException(message);
                }
            }
        }

        /// <summary>
        /// Clears the filter by passing an empty buffer, unlike whitespace text in searchTextTyped,
        /// which passes null. This path does not set IsBusy or batch the list.
        /// </summary>
        private async void searchClearTapped(object pSender, EventArgs pE)
        {
            if (initialized && !lstPendencias.IsBusy)
            {
                // remove filtros
                (bool success, string? message) = await _grid.filter(new RPCBuffer()).ConfigureAwait(true);
                if (!success && message != null)
                {
                    ScreenUtils.showException(message);
                }
            }
        }

        private void stackLayoutChildAdded(object pSender, ElementEventArgs pE)
        {
            // Keeps the first SearchBox among the added children. initialize then runs on every
            // added child while a box is held, which includes running again on the same box.
            _searchBox ??= pE?.Element as SearchBox;
            _searchBox?.initialize();
        }

        #region pull-to-refresh

        /// <summary>
        /// Returns false without refreshing when the list is busy or the page is not initialized;
        /// otherwise it returns the grid refresh's success flag. It is also handed to the details
        /// page and called after an approval.
        /// </summary>
        private async Task<bool> refreshGrid()
        {
            if (lstPendencias.IsBusy || !initialized)
            {
                return false;
            }

            // faz refresh
            lstPendencias.IsBusy = true;
            lstPendencias.BatchBegin();
            // Shows the pull indicator for every refresh, including those started by approval or
            // the details page, not only those started by the pull gesture.
            pullToRefresh.IsRefreshing = true;
            (bool success, string? message) = default((bool success, string? message));
            try
            {
                (success, message) = await _grid.refresh().ConfigureAwait(true);
            }
            finally
            {
                // termina refresh
                pullToRefresh.IsRefreshing = false;
                lstPendencias.BatchCommit();
                lstPendencias.IsBusy = false;
            }

            if (!success && message != null)
            {
                ScreenUtils.showException(message);
            }

            return success;
        }

        /// <summary>Refresh via pull-to-refresh</summary>
        private async void ptrRefreshing(object pSender, EventArgs pE)
        {
            if (lstPendencias.IsBusy || !initialized)
            {
                // Clears the refreshing indicator when the refresh is skipped.
                pullToRefresh.IsRefreshing = false;
                return;
            }


            // Closes any open swipe menu before the items are reloaded.
            lstPendencias.ResetSwipe(false);
            await refreshGrid().ConfigureAwait(true);
        }
        #endregion

        #region swipe actions

        /// <summary>
        /// Cancels a new swipe while another is open or still loading. Otherwise it records the
        /// entry id and asks the grid whether the entry has an approval transaction, keeping the
        /// result only if the swipe is still open.
        /// </summary>
        private async void lstPendenciasSwipeStarted(object pSender, SwipeStartedEventArgs pE)
        {
            // nao executa caso já esteja um swipe aberto ou abrindo
            pE.Cancel = swipeViewModel.swipeOpen || swipeViewModel.loading;
            if (pE.Cancel)
            {
                return;
            }

            // indica que um swipe está aberto e começa a carregar assuntos
            swipeViewModel.swipeOpen = true;
            swipeViewModel.loading = true;
            try
            {
                if (pE.ItemData is DictionaryWrapper item)
                {
                    BindableRecord rec = item.recordOwner;
                    swipeViewModel.currentEntryId = rec["LWF_CdiLancamentoWF"].asInteger;

                    // busca se o lancamento possui uma aprovaçao atrelada
                    (bool hasApproval, string? message, WorkflowTransactionInfo? transactionInfo) = await _grid.getApprovalTransaction(swipeViewModel.currentEntryId).ConfigureAwait(true);

                    // caso ainda esteja com o swipe aberto apos a busca, carrega os assuntos
                    // (fecharam o menu antes do encerramento do teste de aprovaçao, descarta busca)
                    if (swipeViewModel.swipeOpen)
                    {
                        swipeViewModel.hasApproval = hasApproval;
                        swipeViewModel.transactionInfo = transactionInfo;
                    }
                }
                else
                {
                    swipeViewModel.hasApproval = false;
                    swipeViewModel.currentEntryId = -1;
                }
            }
            finally
            {
                // Runs even if the lookup throws. Until loading is cleared, any new swipe is
                // cancelled, so a reset followed by a new swipe cannot start a second lookup over
                // this one.
                swipeViewModel.loading = false;
            }
        }

        private void lstPendenciasSwipeReset(object pSender, ResetSwipeEventArgs pE)
        {
            // reinicia model da questao mostrada
            swipeViewModel.swipeOpen = false;
            // hasApproval and transactionInfo are left as they are; resetting the id is enough for
            // the button handlers to reject item views that no longer match.
            swipeViewModel.currentEntryId = -1;
        }

        private void moreClicked(object pSender, EventArgs pE)
        {
            // The button's binding context identifies its row, and the handler acts only while a
            // swipe is open.
            if (swipeViewModel.swipeOpen && pSender is BindableObject view && view.BindingContext is DictionaryWrapper dic)
            {
                BindableRecord rec = dic.recordOwner;
                // verifica se a view do item que o botao pertence eh o mesmo carregado 
                if (swipeViewModel.currentEntryId == rec["LWF_CdiLancamentoWF"].asInteger)
                {
                    // Closes the swipe before navigating, so the menu is not left open on return.
                    lstPendencias.ResetSwipe();
                    openRequest(dic);
                }
            }
        }

        /// <summary>
        /// Approves the swiped entry with the transaction loaded at swipe time, asking for remarks
        /// first unless they are disabled. It then runs the transaction, shows a confirmation toast
        /// and reloads the list.
        /// </summary>
        private async void approveClicked(object pSender, EventArgs pE)
        {
            if (swipeViewModel.swipeOpen && pSender is BindableObject view && view.BindingContext is DictionaryWrapper dic)
            {
                BindableRecord rec = dic.recordOwner;

                // verifica se a view do item que o botao pertence eh o mesmo carregado 
                if (swipeViewModel.currentEntryId == rec["LWF_CdiLancamentoWF"].asInteger)
                {
                    // Without loaded transaction info the click does nothing.
                    if (swipeViewModel.transactionInfo.HasValue)
                    {
                        WorkflowTransactionInfo info = swipeViewModel.transactionInfo.Value;
                        string remarks = "";

                        // solicita entrada de comentario via popup
                        bool success = true;
                        // When remarks are disabled, remarks stay "" and success stays true, so
                        // the approval proceeds without a popup.
                        if (!info.disableRemarks)
                        {
                            (success, remarks) = await ScreenUtils.requestUserRemarks(pSender, Translation.getValueFromResource("PendingRequestsRemarks"), Translation.getValueFromResource("PendingRequestsRemarksSubtitle"), info.description, remarks, info.remarksRequired, Translation.getValueFromResource("PendingRequestsRemarksRequired")).ConfigureAwait(true);
                        }

                        // If the remarks popup does not return success, the swipe stays open and
                        // nothing is executed.
                        if (success)
                        {
                            lstPendencias.ResetSwipe();

                            // The full-page indicator stays up through both the transaction and
                            // the refresh.
                            showOrHideFullPageActivityIndicator(true);

                            try
                            {
                                // executa aprovacao
                                (success, string? message) = await _grid.executeWorkflowTransaction(info!.transactionId, rec["LWF_CdiLancamentoWF"].asInteger, remarks, "").ConfigureAwait(true);
                                if (!success)
                                {
                                    ScreenUtils.showException(message);
                                    // Returning here skips the toast and the refresh; the finally
                                    // block still hides the indicator.
                                    return;
                                }

                                // mensagem de confirmacao com callback pra rating app
                                ScreenUtils.showOkToast(Translation.getValueFromResource("PendingRequestsAnswered"), pAfterShow: async () =>
                                {
                                    // The app rating dialog is chained to run after the
                                    // confirmation toast has been shown.
                                    await App.showAppRatingDialog().ConfigureAwait(false);
                                });

                                // atualiza lista
                                await refreshGrid().ConfigureAwait(true);
                            }
                            finally
                            {
                                // Runs on success, failure, early return or exception, so the
                                // indicator is never left covering the page.
                                showOrHideFullPageActivityIndicator(false);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
