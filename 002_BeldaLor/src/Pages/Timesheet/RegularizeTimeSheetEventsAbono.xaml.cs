/*
 * Lists the replacement events for the selected timesheet event and lets the user either pick one
 * or mark the event as analysed. The constructor binds the shared view model and seeds the time
 * picker from the event's justified quantity, and internalInitialize fills the filtered list. A
 * tap on the synthetic entry with id 0 sends the mark-analysed request. Any other tap stores the
 * choice on the view model and opens the justification page. Time picker changes are kept between
 * midnight and the current justified quantity, which they overwrite.
 */
using PelneRix.Buffer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Client = PelneRix.Client;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEventsAbono : ContentPageBase
    {
        RegularizeTimeSheetViewModel _viewModel;
        public RegularizeTimeSheetEventsAbono(string pSeverContext, RegularizeTimeSheetViewModel viewModel)
            : base(pSeverContext)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindingContext = _viewModel;
            // The list is bound to the collection object itself, which CarregaEventosAbono clears
            // and refills in place rather than replacing.
            listEventosAbono.ItemsSource = _viewModel.lstFilterEventosPxEventosPTrocas;
            Title = "TrocaEvento".getDisplayString();
            
            // QtnEventoPonto_Jus holds "hh:mm", so appending ":00" makes it parseable as a
            // TimeSpan, e.g. "01:30" becomes 01:30:00.
            _timePicker.Time = TimeSpan.Parse(_viewModel.EventoPontoSelecionado.QtnEventoPonto_Jus + ":00");

        }

        protected override bool internalInitialize()
        {
            CarregaEventosAbono();

            return true;
        }

        protected override void internalFinalize(System.Collections.Generic.List<Task> pEndTasks)
        {

        }

        private void CarregaEventosAbono()
        {
            // Clearing first keeps a repeated initialization from duplicating entries.
            _viewModel.lstFilterEventosPxEventosPTrocas.Clear();

            // The mark-analysed entry is added first, and only when the selected event's row in
            // lstFilterEventos has CorFonte 1 and the contracted person has
            // OplAcessoMarcarAnalisado; this relies on that row existing. Its
            // CdiEventoPxEventoPTroca of 0 is the marker the tap handler checks.
            if ( _viewModel.lstFilterEventos.Where(w => w.CdiConRCDiaPontoEvento == _viewModel.EventoPontoSelecionado.CdiConRCDiaPontoEvento).FirstOrDefault().CorFonte == 1 &&
                _viewModel.ContratadoSelecionado.OplAcessoMarcarAnalisado)
                _viewModel.lstFilterEventosPxEventosPTrocas.Add(new itemLstEventosPxEventosPTrocas()
                {
                    CdiEventoPxEventoPTroca = 0,
                    CdiEventoPonto = 0,
                    CdiEventoPontoOrigem = 0,
                    D1sEventoPonto = "MarcarAnalisado".getDisplayString()
                }); ;


            // Only replacements whose origin is the selected event's CdiEventoPonto are offered.
            foreach (itemLstEventosPxEventosPTrocas d in _viewModel.lstEventosPxEventosPTrocas.Where(w => w.CdiEventoPontoOrigem == _viewModel.EventoPontoSelecionado.CdiEventoPonto))
				{
                _viewModel.lstFilterEventosPxEventosPTrocas.Add(d);
            }

        }

        /// <summary>
        /// The finally block hides the activity indicator on every exit, including the early return
        /// and exceptions.
        /// </summary>
        private async void listEventosAbono_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);

            try
            {
                if (((itemLstEventosPxEventosPTrocas)e.ItemData).CdiEventoPxEventoPTroca == 0)
                {
                    await MarcarAnalisado();
                    return;
                }

                _viewModel.EventoAbonoSelecionado = ((itemLstEventosPxEventosPTrocas)e.ItemData);

                // The next page receives the same view model, which now carries
                // EventoAbonoSelecionado.
                App.pushPage(new RegularizeTimeSheetEventsAbonoJustificativa(serverContext, _viewModel));
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private async Task MarcarAnalisado()
        {
            // Fields are positional and must stay in this order; only the first write passes true.
            // The zero replacement id and empty descriptions match the synthetic entry.
            RPCBuffer buffer = new RPCBuffer();
            buffer.writeIntField(true, _viewModel.EventoPontoSelecionado.CdiConRCDiaPontoEvento);// @CdiConRCDiaPontoEvento,
            buffer.writeIntField(false, _viewModel.EventoPontoSelecionado.CdiEventoPonto);// @CdiEventoPonto,
            buffer.writeStringField(false, _viewModel.EventoPontoSelecionado.QtnEventoPonto_Jus);// @QtnEventoPonto_Jus, hh:mm
            buffer.writeIntField(false, 0);// @CdiEventoPxEventoPTroca,
            buffer.writeStringField(false, ""); // @D1sPontoTroca,
            buffer.writeStringField(false, ""); // @D2sPontoTroca,
            buffer.writeStringField(false, ""); // @D3sPontoTroca,
            buffer.writeIntField(false, 1); // @NrPosicao
            buffer.writeStringField(false, _viewModel.AnoMesSelecionado);
            buffer.writeIntField(false, _viewModel.ContratadoSelecionado.CdiContratado);
            
            // The same operation code appears both in the index array and in the request pair.
            uint[] popOperationIndex = new uint[] { 1896153449u };
            Client.RequestPair[] pops = new Client.RequestPair[] {
                                                         new Client.RequestPair(1896153449u, buffer) };

            Client.ExecutionResult exr;
            string errorMsg;

            (exr, pops, errorMsg) = await App.client.simpleTransactionExecute(_viewModel.Handle, pops, popOperationIndex, -1);
            
            // On failure the error is shown and the page stays open. On success the marks are
            // reloaded before the event and day filters are rebuilt, and then the page is popped.
            if (exr != Client.ExecutionResult.reOK)
            {                
                ScreenUtils.showException(errorMsg);
                return;
            }
            else
            {
                await _viewModel.CarregaMarcacoes();
                _viewModel.CarregaFilterEventos();
                _viewModel.CarregaFilterDias();
                
                await Navigation.PopAsync();


                // The rating dialog runs from the toast's callback.
                ScreenUtils.showOkToast("AbonoOk".getDisplayString(), 2000, async () =>
                {
                    await App.showAppRatingDialog();
                    return;
                });

            }
            
        }

        private void OnTimePickerPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Other picker properties are ignored.
            if (args.PropertyName == "Time")
            {
                SetTriggerTime();
            }
        }

        private void SetTriggerTime()
        {
            var minhora = _viewModel.EventoPontoSelecionado.QtnEventoPonto_Jus; //Acessando a Variável Geral
                        
            // Only the time of day of the parsed value is used.
            var converdata = Convert.ToDateTime(minhora);
            var dataInicio = DateTime.Today;
            var dataFim = DateTime.Today + converdata.TimeOfDay;
            var dataSelecionada = DateTime.Today + _timePicker.Time;
            
            // Example: with "02:00" stored, picking 01:15 stores "01:15", which becomes the new
            // upper bound. Picking 03:00 resets the picker to 02:00 and shows the old value. That
            // reset raises the Time change again and then passes this check.
            if (dataSelecionada >= dataInicio && dataSelecionada <= dataFim)
            {
                minhora = dataSelecionada.ToString("HH:mm");
                _viewModel.EventoPontoSelecionado.QtnEventoPonto_Jus = minhora;
            }
            else
            {
                _timePicker.Time = TimeSpan.Parse(_viewModel.EventoPontoSelecionado.QtnEventoPonto_Jus + ":00");
              
                ScreenUtils.showOkToast(string.Format("TimesheetChangeTime".getDisplayString(), minhora), 5000);
            }

        }

    }
}
