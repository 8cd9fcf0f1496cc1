/*
 * Shows one person's punch records for a given day and month, taken from a paged remote grid,
 * together with that person's real punch times for the day, and lets the user approve or reject
 * the selected records. The constructor copies its arguments into a shared view model and starts
 * loading the real punch times. Each time the page appears, initGrid builds a new remote grid, and
 * a hook writes the view model's filter values into it; further pages load through a load-more
 * command. Approve and reject both build one request buffer from the selected rows and send it
 * through AproveReprove, which reloads the grid on success. Row taps and the toolbar open popups
 * that share the same view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

using BeldaLor.Pages.PopUp;
using BeldaLor.Helpers;

using PelneRix.RemoteComponents.DalriNex;
using PelneRix.Client;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
namespace BeldaLor.Pages.Timesheet
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApproveTimesheetManualBatidas : ContentPageBase
	{
        public bool _isEmptyGrid;
        /// <summary>
        /// The setter raises a change notification so bindings re-read the value; nothing in this
        /// page assigns it.
        /// </summary>
        public bool isEmptyGrid
        {
            get { return _isEmptyGrid; }
            set
            {
                _isEmptyGrid = value;
                this.OnPropertyChanged("isEmptyGrid");
            }
        }

        //grids control
        private readonly ApproveTimesheetViewModel _viewModel;
        private IDalriNexService _grid;
        private Command<object> _loadMoreCommand;

        public ApproveTimesheetManualBatidas(string pSeverContext, int ano, int mes, int CdiConBatidaRealClassif, string pDssNome, DateTime pdata, int cdiStatus, int cdiContratado) : base(pSeverContext)
        {

            //set view model...
            _viewModel = new ApproveTimesheetViewModel();

            InitializeComponent();
            // Selected rows use a different template from unselected rows, so selecting a row
            // changes how it is drawn.
            lstBatidas.ItemTemplate = new DataTemplate(LoadDataTemplate);
            lstBatidas.SelectedItemTemplate = new DataTemplate(CreateBatidaItemView);

            //set data context...
            base.BindingContext = _viewModel;
            _viewModel.serverContext = pSeverContext;
            _viewModel.Ano = ano;
            _viewModel.Mes = mes;
            _viewModel.CdiConBatidaRealClassif = CdiConBatidaRealClassif;
            // The height is computed once, at construction, as 70% of the main page height; a main
            // page 800 units tall gives a 560-unit list.
            lstBatidas.HeightRequest = Application.Current.MainPage.Height * 0.7;

            _viewModel.DssNome = pDssNome;
            _viewModel.DataMarcacao = pdata;
            _viewModel.CdiStatus = cdiStatus;
            _viewModel.CdiContratado = cdiContratado;
            // The date is shown as two-digit day, two-digit month and four-digit year, joined by
            // slashes.
            _viewModel.DataMarcacaoStr = "Marcações de " + pdata.ToString("dd/MM/yyyy");

            // GenerateBatidasReais is async void, so the constructor does not wait for it and the
            // punch text fills in later.
            GenerateBatidasReais();
        }


        protected override bool internalInitialize() 
        {

            // The list's load-more command uses canLoadMoreItems as its can-execute check;
            // initGrid attaches this field, so it must exist before the grid loads or the list
            // gets a null command.
            _loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);

            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks) 
        {
        
        }


        /// <summary>
        /// initialize the grid.
        /// </summary>
        private async void initGrid() {
            //set status to busy...
            lstBatidas.IsBusy = true;
            // BatchBegin and BatchCommit bracket all list updates; the finally block commits the
            // batch and clears the busy flag even on the early return after a failed initialize.
            lstBatidas.BatchBegin();
            try {

                // A new remote grid and handler are created on each call, so a reload after
                // approve or reject replaces the previous data source instead of appending to it.
                _grid = new DalriNexRemote(App.client, "AprovacaoMarcacoesGridMarcacoesMobile", _viewModel.serverContext) {
                    maxPage = 10,
                    thumbnailSize = 180
                };
                ((DalriNexRemote)_grid).onInitBufferBeforeParams += _onInitBufferBeforeParams;


                // ConfigureAwait(true) resumes on the calling context, so the following lines can
                // set list properties after the await.
                var (success, errors) = await _grid.initialize(true).ConfigureAwait(true);
                OnPropertyChanged("isEmptyGrid");
                if (!success)
                {
                    ScreenUtils.showException(errors);
                    return;
                }

                lstBatidas.ItemsSource = _grid.recordsData.bindingSource;
                // The list itself is the command parameter; loadMoreItems casts it back to
                // SfListView.
                lstBatidas.LoadMoreCommandParameter = lstBatidas;
                lstBatidas.LoadMoreCommand = _loadMoreCommand;
           
            }finally {
                lstBatidas.BatchCommit();
                //reset busy status...
                lstBatidas.IsBusy = false;
            }
            
        }

        /// <summary>
        /// Writes the grid's filter in this order: Ano, Mes, CdiStatus, CdiConBatidaRealClassif.
        /// Only the first write passes true. Exceptions are shown to the user and not rethrown.
        /// </summary>
        private void _onInitBufferBeforeParams(RPCBuffer pInitBuffer) {

            try {

                pInitBuffer.writeIntField(true, _viewModel.Ano);
                pInitBuffer.writeIntField(false, _viewModel.Mes);
                pInitBuffer.writeIntField(false, _viewModel.CdiStatus);
                pInitBuffer.writeIntField(false, _viewModel.CdiConBatidaRealClassif);
            }
            catch (Exception e) {
                ScreenUtils.showException(e);
            }

        }

        /// <summary>
        /// Paging is allowed only once the base page is initialized, no load is in progress and the
        /// remote grid has not reached its end.
        /// </summary>
        private bool canLoadMoreItems(object pObj) {
            return initialized && 
                   !lstBatidas.IsBusy &&
                   !_grid.eof;
        }

        /// <summary>
        /// load more grid items....
        /// </summary>
        /// <returns></returns>
        private async void loadMoreItems(object pObj) {
            SfListView listView = pObj as SfListView;
            if (initialized && !listView.IsBusy) {
                //set status to busy...
                listView.IsBusy = true;
                listView.BatchBegin();

                // Declared outside the try block so the result can be checked after the finally
                // block has reset the list.
                bool success;
                string errors;
                try {
                
                //read and attach the availables records...
                (success, errors) = await _grid.getNextRecord(true);
                OnPropertyChanged("isEmptyGrid");
                }finally {
                    listView.BatchCommit();
                    //reset busy status...
                    listView.IsBusy = false;
                }

                // An error is shown only when the fetch fails and error text is present; a failure
                // with null errors shows nothing.
                if (!success && errors != null) {
                    ScreenUtils.showException(errors);
                }
            }
        }


        private async void OnAproveClick(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Aprovação de marcações", "Todas as marcações pendentes dos contratados selecionados serão aprovadas. Deseja prosseguir?", "Confirmar", "Voltar");

            if (answer)
            {

                // Buffer layout: the two header ints, an empty action string, then Mes, Ano and
                // CdiStatus, in that order. Note that here Mes comes before Ano, the reverse of
                // the grid filter. After that comes one int per selected row.
                var transbuf = new RPCBuffer();
                transbuf.rewrite(true);
                transbuf.writeIntField(true, 68187); //CdiAplicacao => aproveReprove
                transbuf.writeIntField(false, 3); //CdiTransacao => aproveReprove
                transbuf.writeStringField(false, "");  			//sAcao
                transbuf.writeIntField(false, _viewModel.Mes);  			//mes
                transbuf.writeIntField(false, _viewModel.Ano);  			//ano
                transbuf.writeIntField(false, _viewModel.CdiStatus);  			//cdistatus


                var currentListView = lstBatidas;

                // A row whose id field does not parse as an int is skipped without notice; with
                // nothing selected, only the header is sent.
                foreach (DictionaryWrapper selectedItem in currentListView.SelectedItems)
                {
                    int conBatidaRealClassif;

                    if (int.TryParse(selectedItem["BTI_CdiConBatidaRealClassifIt"].ToString(), out conBatidaRealClassif))
                    {
                        transbuf.writeIntField(true, conBatidaRealClassif);
                    }
                }

                // Tipo 0 marks an approval; it only chooses which success toast is shown.
                AproveReprove(transbuf, 0);            
            }
        }

        /// <summary>
        /// Mirrors OnAproveClick except for the prompt text, the first header int and tipo 1.
        /// </summary>
        private async void OnReproveClick(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Aprovação de marcações", "Todas as marcações pendentes dos contratados selecionados serão reprovadas. Deseja prosseguir?", "Confirmar", "Voltar");

            if (answer)
            {

                var transbuf = new RPCBuffer();
                transbuf.rewrite(true);
                transbuf.writeIntField(true, 68188); //CdiAplicacao => AproveReprove
                transbuf.writeIntField(false, 3); //CdiTransacao => AproveReprove
                transbuf.writeStringField(false, "");  			//sAcao
                transbuf.writeIntField(false, _viewModel.Mes);  			//mes
                transbuf.writeIntField(false, _viewModel.Ano);  			//ano
                transbuf.writeIntField(false, _viewModel.CdiStatus);  			//cdistatus


                var currentListView = lstBatidas;

                foreach (DictionaryWrapper selectedItem in currentListView.SelectedItems)
                {
                    int conBatidaRealClassif;
                    if (int.TryParse(selectedItem["BTI_CdiConBatidaRealClassifIt"].ToString(), out conBatidaRealClassif))
                    {
                        transbuf.writeIntField(true, conBatidaRealClassif);
                    }
                }

                AproveReprove(transbuf, 1);
            }
        }

        private async void AproveReprove(RPCBuffer buf, int tipo)
        {
            // The buffer is sent under one request id, and a response is expected for the same id;
            // only the result code and error message are used.
            var (whyFail, serverErrorNumber, _, errorMessage) = await App.client.simpleTransactionExecute("AprovacaoMarcacoesManuais", serverContext, new RequestPair[] { new RequestPair(1896153353u, buf) }, new uint[] { 1896153353u });

            if (whyFail == ExecutionResult.reOK)
            {
                if(tipo == 0)
                {
                    ScreenUtils.showOkToast(getDisplayString("MarkingApprovedMessage"), 5000);
                }
                else
                {
                    ScreenUtils.showOkToast(getDisplayString("MarkingDisapproveMessage"), 5000);
                }

                // On success the grid is rebuilt from its first page. GenerateBatidasReais is not
                // called again, so the punch-time text stays as it was.
                initGrid();
            }
            else
            {
                ScreenUtils.showException(errorMessage);
            }
        }

        /// <summary>
        /// The tapped row is cast to DictionaryWrapper and then to RPCRecord. Columns 2, 3, 4, 11,
        /// 5 and 0 are passed by position to the detail view, so changing the column order on the
        /// server would shift these arguments.
        /// </summary>
        private async void lstContratados_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            var selectedItem = pE.ItemData as DictionaryWrapper;

            if (selectedItem != null)
            {
                var rec = (RPCRecord)selectedItem;

                var detail = new Popup(pSender);
                detail.HeightRequest = Application.Current.MainPage.Height * 0.85;
                detail.WidthRequest = Application.Current.MainPage.Width * 0.95;
                detail.animationType = PopupAnimationType.patSlideFromRight;
                // The details view is created only when the popup builds its content; the lambda
                // captures rec and the shared view model.
                detail.contentTemplate = new DataTemplate(() =>
                    new ApproveTimesheetManualBatidasDetails(detail, _viewModel,
                                                   _viewModel.serverContext,
                                                   rec[2].asString,
                                                   rec[3].asDateTime,
                                                   rec[4].asString,
                                                   rec[11].asString,
                                                   rec[5].asString,
                                                   rec[0].asInteger,
                                                   _viewModel.CdiStatus));
                // Yields once to the UI loop before the popup is shown.
                await Task.Delay(1);
                detail.showPopup();
            }
        }


        /// <summary>
        /// the page is appearing...
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            // Runs on every appearance, so returning to the page reloads the grid from its first
            // page.
            initGrid();
        }

        /// <summary>
        /// Same detail popup as lstContratados_ItemTapped, but the record comes from the tapped
        /// view's BindingContext. Taps whose sender or context is not of the expected type are
        /// ignored.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var selectedItem = sender as BindableObject;

            if (selectedItem != null)
            {
                var selectedData = selectedItem.BindingContext as DictionaryWrapper;

                if (selectedData != null)
                {
                    var rec = (RPCRecord)selectedData;

                    var detail = new Popup(sender);
                    detail.HeightRequest = Application.Current.MainPage.Height * 0.85;
                    detail.WidthRequest = Application.Current.MainPage.Width * 0.95;
                    detail.animationType = PopupAnimationType.patSlideFromRight;
                    detail.contentTemplate = new DataTemplate(() =>
                        new ApproveTimesheetManualBatidasDetails(detail, _viewModel,
                                                       _viewModel.serverContext,
                                                       rec[2].asString,
                                                       rec[3].asDateTime,
                                                       rec[4].asString,
                                                       rec[11].asString,
                                                       rec[5].asString,
                                                       rec[0].asInteger,
                                                       _viewModel.CdiStatus));
                    await Task.Delay(1);
                    detail.showPopup();
                }
            }
        }


        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var detail = new Popup(sender);
            detail.HeightRequest = Application.Current.MainPage.Height * 0.85;
            detail.WidthRequest = Application.Current.MainPage.Width * 0.95;
            detail.animationType = PopupAnimationType.patSlideFromRight;
            // The filter popup gets the shared view model, so values it changes are visible to
            // this page.
            detail.contentTemplate = new DataTemplate(() => new ApproveTimesheetManualfilter(detail, _viewModel, _viewModel.serverContext, _viewModel.CdiStatus));
            await Task.Delay(1);
            detail.showPopup();
        }

        /// <summary>
        /// Procedure that generates real clocks in a day.
        /// </summary>
        private async void GenerateBatidasReais()
        {
            // The request carries CdiContratado, then DataMarcacao, for the one person and day
            // shown.
            var buf = new RPCBuffer();
            buf.rewrite(true);
            buf.writeIntField(true, _viewModel.CdiContratado);
            buf.writeDateTimeField(false, _viewModel.DataMarcacao);                    

            var (success, serverErrorNumber, responsePairs, errorMessage) = await App.client.simpleTransactionExecute("AprovacaoMarcacoesManuais", serverContext, new RequestPair[] { new RequestPair(1896083562u, buf) }, new uint[] { 1896083562u });



            // The result, then the response record count, are checked before reading punches. A
            // failed call (which returns no response) or an empty day falls through to the fixed
            // message instead of leaving the previous text in place.
            if (success == PelneRix.Client.ExecutionResult.reOK && responsePairs[0].buffer?.recordCount > 0)
            {

                // j counts the punches read. The first punch replaces the text and each later one
                // is appended after three spaces; for example, punches at 08:00, 12:00 and 13:00
                // give "08:00   12:00   13:00".
                int j = 1;
                while (!responsePairs[0].buffer.eof)
                {
                 
                    if (j == 1)
                    {
                        _viewModel.HoraBatidaReal1 = responsePairs[0].buffer.fieldAsDateTime[0].ToString("HH:mm");
                    }
                    else if (j == 2)
                    {
                        _viewModel.HoraBatidaReal1 = _viewModel.HoraBatidaReal1 + "   " + responsePairs[0].buffer.fieldAsDateTime[0].ToString("HH:mm");
                    }
                    else if (j == 3)
                    {
                        _viewModel.HoraBatidaReal1 = _viewModel.HoraBatidaReal1 + "   " + responsePairs[0].buffer.fieldAsDateTime[0].ToString("HH:mm");
                    }
                    else if (j == 4)
                    {
                        _viewModel.HoraBatidaReal1 = _viewModel.HoraBatidaReal1 + "   " + responsePairs[0].buffer.fieldAsDateTime[0].ToString("HH:mm");
                    }
                    else if (j == 5)
                    {
                        _viewModel.HoraBatidaReal1 = _viewModel.HoraBatidaReal1 + "   " + responsePairs[0].buffer.fieldAsDateTime[0].ToString("HH:mm");
                    }
                    else if (j == 6)
                    {
                        _viewModel.HoraBatidaReal1 = _viewModel.HoraBatidaReal1 + "   " + responsePairs[0].buffer.fieldAsDateTime[0].ToString("HH:mm");
                    }
                    // j keeps growing past 6, and no branch matches after that, so from the
                    // seventh punch on, times are read but not appended.
                    j++;


                    // Advancing the cursor is what lets eof become true and ends the loop.
                    responsePairs[0].buffer.next();
                }
            
            }
            else
            {
                // This text also replaces the view model value when the call fails, not only when
                // the day has no punches.
                _viewModel.HoraBatidaReal1 = "Não existem marcações no dia.";
            }

        }


    }
}
