/*
 * Lists contractors for a chosen year and month in a paged remote grid and lets the user approve
 * or reject their pending markings in bulk. Each time the page appears, initGrid builds a new
 * DalriNexRemote whose init buffer is filled with year, month and status from the shared view
 * model, then binds its records to the list and attaches the load-more command created in
 * internalInitialize. Approve and reject build the same request layout with a different leading
 * code, send it in one transaction and rebuild the grid on success. Tapping a row opens that
 * contractor's detail page, and the toolbar opens a filter popup that uses the same view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManualContratados : ContentPageBase
    {
        private readonly ApproveTimesheetViewModel _viewModel;
        private IDalriNexService _grid;
        private Command<object> _loadMoreCommand;
        public bool _isEmptyGrid = false;
        /// <summary>
        /// Raises PropertyChanged on every set; initGrid and loadMoreItems also raise it after each
        /// fetch without assigning a value, so bindings re-read it.
        /// </summary>
        public bool isEmptyGrid {
            get { return _isEmptyGrid; }
            set {
                _isEmptyGrid = value;
                OnPropertyChanged(nameof(isEmptyGrid));
            }
        }
        /// <summary>
        /// Status starts at 1 for every new page. Year and month come from the caller and feed both
        /// the grid's init buffer and every approve or reject request. The list height is fixed at
        /// 70% of the main page, e.g. 560 on an 800-high page.
        /// </summary>
        public ApproveTimesheetManualContratados(String pSeverContext, int ano, int mes) : base(pSeverContext)
        {
            _viewModel = new ApproveTimesheetViewModel();
            InitializeComponent();
            BindingContext = _viewModel;
            _viewModel.CdiStatus = 1;
            _viewModel.serverContext = pSeverContext;
            _viewModel.Ano = ano;
            _viewModel.Mes = mes;
            lstContratados.HeightRequest = Application.Current.MainPage.Height * 0.7;
        }

        protected override bool internalInitialize()
        {
            // Pairing loadMoreItems with canLoadMoreItems lets the command report that it cannot
            // run while the list is busy or the grid has reached its end.
            _loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        /// <summary>
        /// Runs on every OnAppearing and after each successful approve or reject, so the grid is
        /// rebuilt from scratch rather than refreshed. IsBusy and BatchBegin hold off load-more and
        /// redraws until the finally block restores them, even if initialization throws.
        /// </summary>
        private async void initGrid()
        {
            lstContratados.IsBusy = true;
            lstContratados.BatchBegin();
            try
            {
                _grid = new DalriNexRemote(App.client, "AprovacaoMarcacoesGridContratadosMobile", _viewModel.serverContext)
                {
                    maxPage = 10,
                    thumbnailSize = 180
                };
                ((DalriNexRemote)_grid).onInitBufferBeforeParams += _onInitBufferBeforeParams;
                // The handler is subscribed on the line above, so it is attached before initialize
                // runs. ConfigureAwait(true) resumes on the captured context, which the list
                // updates below rely on.
                var (success, errMsg) = await _grid.initialize(true).ConfigureAwait(true);
                OnPropertyChanged(nameof(isEmptyGrid));
                if (!success)
                    ScreenUtils.showException(errMsg);
                else
                {
                    lstContratados.ItemsSource = _grid.recordsData.bindingSource;
                    // The list passes itself as the parameter because loadMoreItems casts its
                    // argument to SfListView.
                    lstContratados.LoadMoreCommandParameter = lstContratados;
                    lstContratados.LoadMoreCommand = _loadMoreCommand;
                }
            }
            finally
            {
                lstContratados.BatchCommit();
                lstContratados.IsBusy = false;
            }
        }

        void _onInitBufferBeforeParams(RPCBuffer pInitBuffer)
        {
            try
            {
                // Field order here is year, month, status. The approve and reject buffers write
                // month before year, so the two layouts differ.
                pInitBuffer.writeIntField(true, _viewModel.Ano);
                pInitBuffer.writeIntField(false, _viewModel.Mes);
                pInitBuffer.writeIntField(false, _viewModel.CdiStatus);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user here instead of propagating into grid
                // initialization.
                ScreenUtils.showException(ex);
            }
        }

        /// <summary>
        /// All three must hold: the page is initialized, no fetch is in progress, and the grid is
        /// not at its end.
        /// </summary>
        private bool canLoadMoreItems(object pObj)
        {
            return initialized && !lstContratados.IsBusy && !_grid.eof;
        }

        async void loadMoreItems(object pObj)
        {
            var lstCollaborators = pObj as SfListView;
            // Because IsBusy is set straight after this check, a second call arriving during the
            // await is skipped instead of fetching the same page again.
            if (initialized && !lstCollaborators.IsBusy)
            {
                lstCollaborators.IsBusy = true;
                lstCollaborators.BatchBegin();
                // Declared outside try so the result is still available after finally. An error is
                // shown only when a message came back, so a failure with a null message stays
                // silent.
                bool success;
                string errMsg;
                try
                {
                    (success, errMsg) = await _grid.getNextRecord(true).ConfigureAwait(true);
                    OnPropertyChanged(nameof(isEmptyGrid));
                }
                finally
                {
                    lstCollaborators.BatchCommit();
                    lstCollaborators.IsBusy = false;
                }
                if (success == false && errMsg != null)
                {
                    ScreenUtils.showException(errMsg);
                    return;
                }
            }
        }

        void lstContratados_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
        }

        async void OnAproveClick(System.Object sender, System.EventArgs e)
        {
            // Choosing "Voltar" sends nothing.
            var pConfirm = await DisplayAlert("Aprovação de marcações", "Todas as marcações pendentes dos contratados selecionados serão aprovadas. Deseja prosseguir?", "Confirmar", "Voltar");
            if (pConfirm)
            {
                var buff = new RPCBuffer();
                // The header is the code, 1, an empty string, month, year and status. After it
                // comes one field for each selected row whose CON_CdiContratado parses as an
                // integer. Rows that don't parse are skipped, e.g. three selected rows with one
                // blank id send two ids.
                buff.rewrite(true);
                buff.writeIntField(true, 68187);
                buff.writeIntField(false, 1);
                buff.writeStringField(false, "");
                buff.writeIntField(false, _viewModel.Mes);
                buff.writeIntField(false, _viewModel.Ano);
                buff.writeIntField(false, _viewModel.CdiStatus);
                foreach (var data in lstContratados.SelectedItems)
                {
                    int conId;
                    if (int.TryParse(((DictionaryWrapper)data)["CON_CdiContratado"].ToString(), out conId))
                    {
                        buff.writeIntField(true, conId);
                    }
                }
                // tipo 0 selects the approval toast.
                AproveReprove(buff, 0);
            }
        }

        async void OnReproveClick(System.Object sender, System.EventArgs e)
        {
            var pConfirm = await DisplayAlert("Aprovação de marcações", "Todas as marcações pendentes dos contratados selecionados serão reprovadas. Deseja prosseguir?", "Confirmar", "Voltar");
            if (pConfirm)
            {
                var buff = new RPCBuffer();
                buff.rewrite(true);
                // Same layout as OnAproveClick except for this leading code; tipo 1 selects the
                // rejection toast.
                buff.writeIntField(true, 68188);
                buff.writeIntField(false, 1);
                buff.writeStringField(false, "");
                buff.writeIntField(false, _viewModel.Mes);
                buff.writeIntField(false, _viewModel.Ano);
                buff.writeIntField(false, _viewModel.CdiStatus);
                foreach (var data in lstContratados.SelectedItems)
                {
                    int conId;
                    if (int.TryParse(((DictionaryWrapper)data)["CON_CdiContratado"].ToString(), out conId))
                    {
                        buff.writeIntField(true, conId);
                    }
                }
                AproveReprove(buff, 1);

            }

        }
        private async void AproveReprove(RPCBuffer buf, int tipo)
        {
            try
            {
                // Either buffer goes out under the same request id; the kind of action is carried
                // only by the buffer's leading code.
                var requests = new RequestPair[] { new RequestPair(1_896_153_353u, buf) };
                var (success, _, _, errMsg) = await App.client.simpleTransactionExecute("AprovacaoMarcacoesManuais", "", requests, new uint[] { 1_896_153_353u }, -1).ConfigureAwait(true);
                if (success == ExecutionResult.reOK)
                {
                    if (tipo == 0)
                    {
                        ScreenUtils.showOkToast(getDisplayString("MarkingApprovedMessage"), 5000);
                    }
                    else
                    {
                        ScreenUtils.showOkToast(getDisplayString("MarkingDisapproveMessage"), 5000);
                    }
                    // Reloads the grid so that processed contractors reflect their new state.
                    initGrid();
                }
                else
                {
                    // Server-reported failures go through showException, while thrown exceptions
                    // below only show a 5-second toast.
                    ScreenUtils.showException(errMsg);
                }
            }
            catch (Exception ex)
            {
                ScreenUtils.showOkToast(ex.Message, 5000);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (sender is BindableObject bindableObject && bindableObject.BindingContext is DictionaryWrapper wrapper)
            {
                // Column 0 is read as an integer and column 1 as a string, then passed to the
                // detail page together with the current year, month and status.
                var record = (RPCRecord)wrapper;
                var pushPage = new ApproveTimesheetManualData(_viewModel.serverContext, _viewModel.Ano, _viewModel.Mes, record[0].asInteger, record[1].asString, _viewModel.CdiStatus);
                App.pushPage(pushPage);
            }
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var detail = new Pages.PopUp.Popup(sender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = Pages.PopUp.PopupAnimationType.patSlideFromRight,
            };
            // The filter receives this page's view model instance, so values it changes are the
            // ones this page reads.
            detail.contentTemplate = new DataTemplate(() =>
            {
                return new ApproveTimesheetManualfilter(detail, _viewModel, _viewModel.serverContext, _viewModel.CdiStatus);
            });
            await Task.Delay(1);
            detail.showPopup();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including the return from the detail page, so the list is
            // rebuilt each time.
            initGrid();
        }
    }
}
