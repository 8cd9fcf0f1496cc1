/*
 * Shows the selected day's time events and punches from a shared RegularizeTimeSheetViewModel and
 * lets the user act on them. Tapping an event opens a follow-up page, the undo button sends one
 * server transaction, and insert or delete opens a popup for a chosen punch. The chosen punch is
 * kept in _batidaSelected. When the popup closes, OcorrenciaBatida_onPopupClose sends that punch
 * to the server, may run daily and monthly calculations and wait for them, then reloads the view
 * model lists and resizes the controls. Every server call uses the view model's Handle through
 * App.client.simpleTransactionExecute.
 */
using System;
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Helpers;
using BeldaLor.Helpers.CustomControls;
using BeldaLor.Pages.PopUp;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEvents : ContentPageBase
    {
        /// <summary>
        /// Shared with every page and popup opened from here, so changes made there are visible
        /// when this page refreshes.
        /// </summary>
        RegularizeTimeSheetViewModel _viewModel;
        /// <summary>
        /// Punch being inserted or deleted; set before the popup opens and read again when it
        /// closes.
        /// </summary>
        itemLstBatidas _batidaSelected;
        public RegularizeTimeSheetEvents(string pSeverContext, RegularizeTimeSheetViewModel viewModel) : base(pSeverContext)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindingContext = _viewModel;

            // The lists are bound to the filtered collections, so later Carrega* calls on the view
            // model drive what they show.
            listEventos.ItemsSource = _viewModel.lstFilterEventos;
            listBatidas.ItemsSource = _viewModel.lstFilterBatidas;

            // Formats the localized date pattern from day, full month name and year of the
            // selected day, all in the app's current culture.
            Title = string.Format(LocalizationExtension.getDisplayString("DtdExtenso"), _viewModel.DiaSelecionado.DtdDataDia.ToString("dd", App.currentCultureInfo), _viewModel.DiaSelecionado.DtdDataDia.ToString("MMMM", App.currentCultureInfo), _viewModel.DiaSelecionado.DtdDataDia.ToString("yyyy", App.currentCultureInfo));
        }

        /// <summary>
        /// Sizes both lists to their content and applies the contract's access flags to the
        /// buttons; call it after any reload of the filtered lists.
        /// </summary>
        void ajustaComponentes()
        {
            // Each row is given 55 units plus 10 of padding, so three events give a height of 3 *
            // 55 + 10 = 175.
            this.listEventos.HeightRequest = _viewModel.lstFilterEventos.Count * 55 + 10;
            this.listBatidas.HeightRequest = _viewModel.lstFilterBatidas.Count * 55 + 10;
            // The undo button needs both an event with CorFonte 4 or 2 and the undo permission.
            this.btnDesfazerAbono.IsVisible = _viewModel.lstFilterEventos.Where(w => w.CorFonte == 4 || w.CorFonte == 2).Count() > 0 && _viewModel.ContratadoSelecionado.OplAcessoDesfazerAbono;
            this.listBatidas.AllowSwiping = _viewModel.ContratadoSelecionado.OplAcessoExclusaoMarcacao;
            this.btnIncluirMarcacao.IsVisible = _viewModel.ContratadoSelecionado.OplAcessoInclusaoMarcacao;

            // With insert permission and an event with CorFonte 4 or 2 present, the insert button
            // stays visible but is disabled and dimmed to 0.3 opacity.
            if (_viewModel.ContratadoSelecionado.OplAcessoInclusaoMarcacao && _viewModel.lstFilterEventos.Where(w => (w.CorFonte == 4 || w.CorFonte == 2 )).Count() > 0)
            {
                this.btnIncluirMarcacao.IsEnabled = false;
                this.btnIncluirMarcacao.Opacity = 0.3;
            }
            else
            {
                this.btnIncluirMarcacao.IsEnabled = true;
                this.btnIncluirMarcacao.Opacity = 1;
            }
        }
        /// <summary>
        /// Loads the filtered events and punches before sizing the controls, because
        /// ajustaComponentes reads their counts.
        /// </summary>
        protected override bool internalInitialize()
        {
            _viewModel.CarregaFilterEventos();
            _viewModel.CarregaFilterMarcacoes();
            ajustaComponentes();

            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        /// <summary>
        /// Manual justification takes priority over the abono page when the contract has both
        /// permissions; with neither, the tap does nothing.
        /// </summary>
        private void listEventos_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (_viewModel.ContratadoSelecionado.OplAcessoJustificativaManual)
            {
                _viewModel.EventoPontoSelecionado = (itemLstEventos)e.ItemData;
                App.pushPage(new RegularizeTimeSheetEventsTypes(serverContext, _viewModel));
            }
            else if (_viewModel.ContratadoSelecionado.OplAcessoAbono)
            {
                _viewModel.EventoPontoSelecionado = (itemLstEventos)e.ItemData;
                App.pushPage(new RegularizeTimeSheetEventsAbono(serverContext, _viewModel));
            }
        }

        /// <summary>
        /// Sends the undo request for the selected contract, day, schedule and year-month, then
        /// reloads punches and filters.
        /// </summary>
        async void btnDesfazerAbono_Clicked(object sender, EventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);

            // The finally block hides the full-page spinner even if the transaction or reload
            // throws.
            try
            {
                RPCBuffer buf = new RPCBuffer();
                buf.writeIntField(true, _viewModel.ContratadoSelecionado.CdiContratado);
                buf.writeDateTimeField(false, _viewModel.DiaSelecionado.DtdDataDia);
                buf.writeIntField(false, _viewModel.DiaSelecionado.CdiHorario);
                buf.writeStringField(false, _viewModel.AnoMesSelecionado);
                buf.writeIntField(false, 1);

                uint[] attr = new uint[] { 0x7105016D };
                RequestPair[] req = new RequestPair[] { new RequestPair(0x7105016D, buf) };

                await App.client.simpleTransactionExecute(_viewModel.Handle, req, attr, -1);

                // The punches are reloaded and awaited first, because the filtered events and days
                // are built from them.
                await _viewModel.CarregaMarcacoes();
                _viewModel.CarregaFilterEventos();
                ajustaComponentes();
                _viewModel.CarregaFilterDias();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void btnApagarBatida_Clicked(object sender, EventArgs e)
        {
            // The tapped row's punch comes from the swipe button's CommandParameter.
            _batidaSelected = (itemLstBatidas)((Syncfusion.XForms.Buttons.SfButton)sender).CommandParameter;
            _batidaSelected.DssTextoLabelOCorrenciaMarcacao = getDisplayString("SelectJustificationInvalid");
            // OplAdicionarBatida false marks this punch as an existing one to be removed, not
            // added.
            _batidaSelected.OplAdicionarBatida = false;

            openOcorrenciaBatida(_batidaSelected);
        }

        private void btnInserirBatida_Clicked(object sender, EventArgs e)
        {
            // A new punch starts with every code at zero and empty text, and only the day's
            // classification and the approval option are copied from the view model.
            // CdiConBatidaRealClassifIt of 0 is what later makes the save request use mode 2.
            _batidaSelected = new itemLstBatidas()
            {
                CdiConBatidaRealClassifIt = 0,
                CdiConBatidaRealClassif = _viewModel.DiaSelecionado.CdiConBatidaRealClassif,
                CdiHorario = 0,
                CdiOcorrenciaMarcacao = 0,
                CdiOpcao_AtivarAprovMarc = _viewModel.CdiOpcao_AtivarAprovMarc,
                CdiOrigemBatidaPonto = 0,
                CdiStatusMarcacao = 0,
                CdiUsuario_Lancamento = 0,
                CdiUsuario_StatusMarcacao = 0,
                DssMotivoLancamento = "",
                DssMotivoStatusMarcacao = "",
                DssTipoBatida = "",
                HrdBatidaHoraMinuto = "",
                ModoAdesaoLegalPonto = 0,
                StatusDia = 0,
                OplAdicionarBatida = true,
                DssTextoLabelOCorrenciaMarcacao = getDisplayString("SelectJustificationInsert")
            };

            openOcorrenciaBatida(_batidaSelected);
        }

        /// <summary>
        /// Builds a popup at 85% of the main page's height and 95% of its width that slides in from
        /// the right.
        /// </summary>
        private void openOcorrenciaBatida(itemLstBatidas item)
        {

            BeldaLor.Pages.PopUp.Popup OcorrenciaBatida = new BeldaLor.Pages.PopUp.Popup(item)
            {
                HeightRequest = App.Current.MainPage.Height * 0.85,
                WidthRequest = App.Current.MainPage.Width * 0.95,
                animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight
            };

            OcorrenciaBatida.contentTemplate = new DataTemplate(() =>
            {
                // The content receives the popup, view model, punch and this page, so it can edit
                // the same _batidaSelected object.
                return new RegularizeTimeSheetEventsBatidaOcorrencia(OcorrenciaBatida, _viewModel, item, this);
            });

            OcorrenciaBatida.showPopup();
        }

        public async void OcorrenciaBatida_onPopupClose()
        {
            // Nothing is sent unless an occurrence code above zero was chosen, so closing the
            // popup without a choice leaves the server untouched.
            if (_batidaSelected.CdiOcorrenciaMarcacao > 0)
            {
                showOrHideFullPageActivityIndicator(true);

                RPCBuffer buf = new RPCBuffer();
                buf.writeIntField(true, _viewModel.ContratadoSelecionado.CdiContratado);
                buf.writeIntField(true, _batidaSelected.CdiConBatidaRealClassif);
                buf.writeIntField(false, _batidaSelected.CdiConBatidaRealClassifIt);
                buf.writeStringField(false, _batidaSelected.HrdBatidaHoraMinuto);
                // Existing punches (item id above 0) are sent with 1; new ones from
                // btnInserirBatida_Clicked have id 0 and are sent with 2.
                buf.writeIntField(false, _batidaSelected.CdiConBatidaRealClassifIt > 0 ? 1 : 2);
                buf.writeIntField(false, _batidaSelected.CdiOcorrenciaMarcacao);
                buf.writeIntField(false, 1);
                buf.writeStringField(false, _batidaSelected.DssMotivoStatusMarcacao);
                buf.writeIntField(false, _viewModel.ContratadoSelecionado.CdiModoAdesaoLegalPonto);
                buf.writeIntField(false, _batidaSelected.CdiOpcao_AtivarAprovMarc);
                buf.writeIntField(false, _batidaSelected.CdiStatusMarcacao);
                buf.writeIntField(false, _batidaSelected.CdiUsuario_Lancamento);
                buf.writeIntField(false, _batidaSelected.CdiOrigemBatidaPonto);
                buf.writeIntField(false, _batidaSelected.CdiHorario);
                buf.writeIntField(false, _batidaSelected.StatusDia);
                buf.writeStringField(false, _batidaSelected.DssMotivoStatusMarcacao);

                uint[] attr = new uint[] { 0x71050165 };
                RequestPair[] req = new RequestPair[] { new RequestPair(0x71050165, buf) };

                (ExecutionResult result, RequestPair[] responses, string exceptionString) = await App.client.simpleTransactionExecute(_viewModel.Handle, req, attr, -1);

                // On failure the spinner is hidden here. On success it stays up through both
                // calculations and is hidden at the end of Atualiza.
                if (result != ExecutionResult.reOK)
                {
                    showOrHideFullPageActivityIndicator(false);
                    ScreenUtils.showException(exceptionString);
                }
                else
                {
                    // The calculations run in order, and the lists are reloaded only after both
                    // have finished waiting.
                    await CalculoDiario();
                    await CalculoMensal();
                    await Atualiza();

                    // The confirmation toast lasts 2000 ms, and its callback opens the app rating
                    // dialog.
                    ScreenUtils.showOkToast(getDisplayString("AdjustTimesheetRecordsOk"), 2000, async () =>
                    {
                        await App.showAppRatingDialog();
                    });
                }
            }
        }

        /// <summary>
        /// Runs only when the contract may run daily calculation and the view model asks for it
        /// automatically. It uses the selected day as both start and end date, with the trailing
        /// flag true.
        /// </summary>
        async Task CalculoDiario()
        {
            if (_viewModel.ContratadoSelecionado.OplAcessoCalculoDiario && _viewModel.ExecCalcDiarioAut)
            {
                RPCBuffer buf = new RPCBuffer();
                buf.writeIntField(true, _viewModel.ContratadoSelecionado.CdiContratado);
                buf.writeStringField(false, _viewModel.AnoMesSelecionado);
                buf.writeDateTimeField(false, _viewModel.DiaSelecionado.DtdDataDia);
                buf.writeDateTimeField(false, _viewModel.DiaSelecionado.DtdDataDia);
                buf.writeBoolField(false, true);

                // Same request as CalculoMensal; only the final bool field tells the two apart.
                uint[] attr = new uint[] { 0x7105016E };
                RequestPair[] req = new RequestPair[] { new RequestPair(0x7105016E, buf) };

                (ExecutionResult result, RequestPair[] responses, string exceptionString) = await App.client.simpleTransactionExecute(_viewModel.Handle, req, attr, -1);

                if (result != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(exceptionString);
                }
                else
                    await AguardaCalculo((uint)responses[0].buffer.fieldAsInt[1]);
            }
        }

        /// <summary>
        /// Runs only with monthly calculation access and automatic monthly execution. It sends the
        /// same fields as the daily request with the flag false.
        /// </summary>
        async Task CalculoMensal()
        {
            if (_viewModel.ContratadoSelecionado.OplAcessoCalculoMensal && _viewModel.ExecCalcMensalAut)
            {
                RPCBuffer buf = new RPCBuffer();
                buf.writeIntField(true, _viewModel.ContratadoSelecionado.CdiContratado);
                buf.writeStringField(false, _viewModel.AnoMesSelecionado);
                buf.writeDateTimeField(false, _viewModel.DiaSelecionado.DtdDataDia);
                buf.writeDateTimeField(false, _viewModel.DiaSelecionado.DtdDataDia);
                buf.writeBoolField(false, false);

                uint[] attr = new uint[] { 0x7105016E };
                RequestPair[] req = new RequestPair[] { new RequestPair(0x7105016E, buf) };

                (ExecutionResult result, RequestPair[] responses, string exceptionString) = await App.client.simpleTransactionExecute(_viewModel.Handle, req, attr, -1);

                if (result != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(exceptionString);
                }
                else
                    await AguardaCalculo((uint)responses[0].buffer.fieldAsInt[1]);
            }
        }

        /// <summary>
        /// Subscribes a MonitorCalculo to the process handle and checks its ProcessoFinalizado flag
        /// every 500 ms on a background task. It returns only once the flag is set.
        /// </summary>
        async Task AguardaCalculo(uint hwd)
        {
            var monitor = new MonitorCalculo();

            App.processMonitor.subscribe(monitor, hwd);

            try
            {
                await Task.Run(async () =>
                {
                    while (!monitor.ProcessoFinalizado)
                        await Task.Delay(500);
                });
            }
            finally
            {
                // Unsubscribing in finally removes the monitor even if the wait ends with an
                // exception.
                App.processMonitor.unsubscribe(monitor, hwd);
            }
        }

        /// <summary>
        /// Reloads punches first, then rebuilds the filtered events, days and punches, and resizes
        /// the controls to the new counts.
        /// </summary>
        async Task Atualiza()
        {
            await _viewModel.CarregaMarcacoes();
            _viewModel.CarregaFilterEventos();
            _viewModel.CarregaFilterDias();
            _viewModel.CarregaFilterMarcacoes();
            ajustaComponentes();

            // This is where the spinner shown in OcorrenciaBatida_onPopupClose is hidden on the
            // success path.
            showOrHideFullPageActivityIndicator(false);
        }
    }
}
