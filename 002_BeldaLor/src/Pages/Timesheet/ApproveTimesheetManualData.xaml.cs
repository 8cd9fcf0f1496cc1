/*
 * Shows a paged list of timesheet dates for one contracted person in one month, and lets the user
 * approve or reject the entries behind the selected dates. The constructor loads month, year,
 * status and person into a shared view model. Each time the page appears, the remote grid is
 * rebuilt from those values, and the list pulls further pages on demand. The approve and reject
 * handlers build one request buffer and send it in a single transaction. After a success the grid
 * reloads, and tapping a row or the toolbar opens a detail page or a filter popup fed from the
 * same view model.
 */
using PelneRix;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManualData : ContentPageBase
    {
        readonly ApproveTimesheetViewModel _viewModel;
        IDalriNexService _grid;
        Command<object> _loadMoreCommand;

        /// <summary>
        /// Writing this field directly skips the change notification that the isEmptyGrid property
        /// raises.
        /// </summary>
        public bool _isEmptyGrid = false;

        public bool isEmptyGrid
        {
            get => _isEmptyGrid;
            set
            {
                _isEmptyGrid = value;
                OnPropertyChanged(nameof(isEmptyGrid));
            }
        }

        public ApproveTimesheetManualData(string pSeverContext, int ano, int mes, int cdiContratado, string pdssNome, int cdiStatus) : base(pSeverContext)
        {
            // The view model is created before InitializeComponent and becomes the BindingContext
            // right after, so XAML bindings resolve against it before its values are filled in
            // below.
            _viewModel = new ApproveTimesheetViewModel();
            InitializeComponent();
            BindingContext = _viewModel;

            _viewModel.serverContext = pSeverContext;
            _viewModel.Ano = ano;
            _viewModel.Mes = mes;
            _viewModel.CdiStatus = cdiStatus;
            _viewModel.CdiContratado = cdiContratado;
            _viewModel.DssNome = pdssNome;
        }

        protected override bool internalInitialize()
        {
            // The command runs loadMoreItems only while canLoadMoreItems returns true.
            _loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);
            // Caps the list at 70% of the main page height, for example 560 units on an 800-unit
            // page.
            lstDatas.HeightRequest = Application.Current.MainPage.Height * 0.70;
            return true;
        }

        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {

        }

        async void initGrid()
        {
            // Marks the list busy and batches its updates; the finally block undoes both even on
            // an early return or an exception.
            lstDatas.IsBusy = true;
            lstDatas.BatchBegin();
            try
            {
                // Each call builds a new grid object and subscribes the parameter handler to that
                // instance, so a reload always starts from the first page.
                _grid = new DalriNexRemote(App.client, "AprovacaoMarcacoesGridDatasMobile", _viewModel.serverContext);
                _grid.maxPage = 10;
                _grid.thumbnailSize = 180;
                ((DalriNexRemote)_grid).onInitBufferBeforeParams += _onInitBufferBeforeParams;
                (bool lSucess, string lMessage) = await _grid.initialize(true).ConfigureAwait(true);
                // Notifies bindings of isEmptyGrid after initialization, even though nothing here
                // assigns it.
                OnPropertyChanged(nameof(isEmptyGrid));
                if (!lSucess)
                {
                    ScreenUtils.showException(lMessage);
                    return;
                }
                
                // The list is bound to the grid's record source only when initialization succeeds;
                // on failure it keeps its previous source.
                lstDatas.ItemsSource = _grid.recordsData.bindingSource;
                                
                lstDatas.LoadMoreCommandParameter = lstDatas;
                lstDatas.LoadMoreCommand = _loadMoreCommand;
            }
            finally
            {
                lstDatas.BatchCommit();
                lstDatas.IsBusy = false;
            }
        }

        void _onInitBufferBeforeParams(RPCBuffer pInitBuffer)
        {
            try
            {
                // Writes the filter values the grid initialization sends, in the order year,
                // month, status, person; only the first write passes true.
                pInitBuffer.writeIntField(true, _viewModel.Ano);
                pInitBuffer.writeIntField(false, _viewModel.Mes);
                pInitBuffer.writeIntField(false, _viewModel.CdiStatus);
                pInitBuffer.writeIntField(false, _viewModel.CdiContratado);
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e);
            }
        }

        bool canLoadMoreItems(object pObj)
        {
            // Loading more needs the page initialized, no load already running and the grid not at
            // end of data.
            return
                initialized &&
                !lstDatas.IsBusy &&
                !_grid.eof;
        }

        async void loadMoreItems(object pObj)
        {
            // The command parameter is the list itself, set in initGrid.
            SfListView list = pObj as SfListView;
            if (initialized && !list.IsBusy)
            {
                list.IsBusy = true;
                list.BatchBegin();
                bool lSucess;
                string lMessage;
                try
                {
                    (lSucess, lMessage) = await _grid.getNextRecord(true);
                    OnPropertyChanged(nameof(isEmptyGrid));
                }
                finally
                {
                    list.BatchCommit();
                    list.IsBusy = false;
                }
                // A failure with a null message is not shown.
                if (!lSucess && lMessage != null)
                {
                    ScreenUtils.showException(lMessage);
                }
            }
        }

        private void lstContratados_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
        }

        private async void OnAproveClick(object sender, EventArgs e)
        {
            bool resultado = await DisplayAlert("Aprovação de marcações", "Todas as marcações pendentes dos contratados selecionados serão aprovadas. Deseja prosseguir?", "Confirmar", "Voltar");

            if (resultado)
            {
                RPCBuffer __writeBuffer;
                __writeBuffer = new RPCBuffer();
                __writeBuffer.rewrite(true);

                // Request layout: a header int written with true, then 2, an empty string, month,
                // year and status, followed by one int per selected row.
                __writeBuffer.writeIntField(true, 68187);
                __writeBuffer.writeIntField(false, 2);
                __writeBuffer.writeStringField(false, "");
                __writeBuffer.writeIntField(false, _viewModel.Mes);
                __writeBuffer.writeIntField(false, _viewModel.Ano);
                __writeBuffer.writeIntField(false, _viewModel.CdiStatus);
                foreach (DictionaryWrapper item in lstDatas.SelectedItems)
                {
                    int value;
                    // Rows whose "Id BTC" value does not parse as an int are skipped silently;
                    // with no rows selected, only the header fields are sent.
                    if (int.TryParse(item["Id BTC"].ToString(), out value))
                    {
                        __writeBuffer.writeIntField(true, value);
                    }                    
                }   

                // Passing 0 selects the approval toast in AproveReprove.
                AproveReprove(__writeBuffer, 0);
            }
            
        }

        private async void OnReproveClick(object sender, EventArgs e)
        {
            bool resultado = await DisplayAlert("Aprovação de marcações", "Todas as marcações pendentes dos contratados selecionados serão reprovadas. Deseja prosseguir?", "Confirmar", "Voltar");

            if (resultado)
            {
                RPCBuffer __writeBuffer;
                __writeBuffer = new RPCBuffer();
                __writeBuffer.rewrite(true);

                // Same layout as OnAproveClick; only this header constant and the toast chosen
                // through the value 1 differ.
                __writeBuffer.writeIntField(true, 68188);
                __writeBuffer.writeIntField(false, 2);
                __writeBuffer.writeStringField(false, "");
                __writeBuffer.writeIntField(false, _viewModel.Mes);
                __writeBuffer.writeIntField(false, _viewModel.Ano);
                __writeBuffer.writeIntField(false, _viewModel.CdiStatus);
                foreach (DictionaryWrapper item in lstDatas.SelectedItems)
                {
                    int value;
                    if (int.TryParse(item["Id BTC"].ToString(), out value))
                    {
                        __writeBuffer.writeIntField(true, value);
                    }
                }

                AproveReprove(__writeBuffer, 1);
            }
        }

        /// <summary>
        /// tipo picks the toast: 0 for approval, any other value for rejection.
        /// </summary>
        async void AproveReprove(RPCBuffer buf, int tipo)
        {
            ExecutionResult lResult;
            string lMessage;
            RequestPair[] __reqBuffers;
            // The request carries one buffer, and the same id is passed in the uint array of the
            // call below.
            __reqBuffers = new RequestPair[]
            {
                    new RequestPair(1896153353, buf), //Buffer 1
            };

            (lResult, _, _, lMessage) = await App.client.simpleTransactionExecute("AprovacaoMarcacoesManuais", "", __reqBuffers, new uint[] { 1896153353 });
            if (lResult == ExecutionResult.reOK)
            {
                if (tipo == 0)
                {
                    ScreenUtils.showOkToast(getDisplayString("MarkingApprovedMessage"));
                    
                }
                else
                {
                    ScreenUtils.showOkToast(getDisplayString("MarkingDisapproveMessage"));
                }
                // Rebuilds the grid so rows handled by the transaction are reloaded. initGrid is
                // async void, so this call does not wait for the reload.
                initGrid();
            }
            else
            {
                ScreenUtils.showException(lMessage);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // The tapped view's BindingContext is the row record; taps from any other context are
            // ignored.
            BindableObject __bindableObject = sender as BindableObject;
            if (__bindableObject != null)
            {
                DictionaryWrapper recordRaw = __bindableObject.BindingContext as DictionaryWrapper;
                if (recordRaw != null)
                {
                    RPCRecord record = (RPCRecord)recordRaw;                    
                    // Opens the entries page for the row, passing column 0 as an int, column 2 as
                    // a string and column 3 as a date, along with the view model's filters.
                    App.pushPage(new ApproveTimesheetManualBatidas(_viewModel.serverContext, _viewModel.Ano, _viewModel.Mes, record[0].asInteger, record[2].asString, record[3].asDateTime, _viewModel.CdiStatus, _viewModel.CdiContratado), null);
                }
                    
            }            
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {

            
            // Sizes the popup to 85% of the main page height and 95% of its width.
            Popup detail = new Popup(sender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight
            };
            detail.contentTemplate = new DataTemplate(() =>
            {
                // The filter page gets the popup and the same view model, so filter changes apply
                // to the values initGrid reads.
                return new ApproveTimesheetManualfilter(detail, _viewModel, _viewModel.serverContext, _viewModel.CdiStatus);
            });
            // Yields once before the popup is shown.
            await System.Threading.Tasks.Task.Delay(1);
            detail.showPopup();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, including a return from the entries page, so the list
            // reflects changes made there.
            initGrid();
        }
    }
}
