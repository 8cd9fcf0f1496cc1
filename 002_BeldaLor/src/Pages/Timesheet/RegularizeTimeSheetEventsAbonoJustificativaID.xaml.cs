/*
 * Loads the justifications for the selected abono event from the server into a popup list, and
 * turns a tap on one of them into the next step of the regularization flow. The shared view model
 * carries state both ways: the event code in, the chosen justification code out. A valid tap
 * closes the popup and opens the attachment page with the same view model and server context.
 */
using System;
using System.Collections.Generic;
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEventsAbonoJustificativaID : ContentView
    {
        private readonly Popup _popup;
        private readonly RegularizeTimeSheetViewModel _viewModel;
        private readonly string _serverContext;
        private readonly IDictionary<string, object> _appProps = Application.Current.Properties;
        public RegularizeTimeSheetEventsAbonoJustificativaID(
            Popup popup, 
            RegularizeTimeSheetViewModel viewModel, 
            string serverContext)
        {
            _popup = popup;
            _viewModel = viewModel;
            _serverContext = serverContext;
            InitializeComponent();
            BindingContext = viewModel;
            // Runs after InitializeComponent so listJustificativa exists; the call is not awaited,
            // so the list fills after construction returns.
            BuscaJustufucativasID();
        }
        private void listJustificativa_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on non-record items, such as headers, are ignored.
            if (e.ItemType != ItemType.Record) return;
            var orgSelected = e.ItemData as itemLstEventosPontoxJustifsPonto;
            // Only a positive justification code moves the flow on.
            if (orgSelected is null || orgSelected.CdiJustificativaPonto <= 0) return;
            _viewModel.JustificativaSelecionado.CdiJustificativaPonto = orgSelected.CdiJustificativaPonto;
            // The save is not awaited.
            Application.Current.SavePropertiesAsync();
            _popup.closePopup();
            // The flag is true when the selected event's manual justification image text differs
            // from the empty string.
            App.pushPage(new RegularizeTimeSheetEventsAbonoAnexo(_serverContext, _viewModel,_viewModel.EventoPontoSelecionado.DsbJustificativaManualImagem != ""));
        }
        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            _popup.closePopup();
        }
        private async void BuscaJustufucativasID()
        {
            var reqData = new RPCBuffer();
            // The request holds one int field, the selected abono event's code.
            reqData.writeIntField(true, _viewModel.EventoAbonoSelecionado.CdiEventoPonto);
            var reqCodes = new uint[1];
            reqCodes[0] = 1896153774;
            var reqs = new RequestPair[1];
            reqs[0] = new RequestPair(1896153774, reqData);
            var (result, responses, error) = await App.client.simpleTransactionExecute(_viewModel.Handle, reqs, reqCodes);

            // On failure the error is shown and the list keeps its previous items.
            if (result != ExecutionResult.reOK)
            {
                ScreenUtils.showException(error);
            }
            else
            {
                var tab = new List<itemLstEventosPontoxJustifsPonto>();
                // Each row gives the code in field 0 and the text in field 1; an empty response
                // gives an empty list.
                while (!responses[0].buffer.eof)
                {
                    tab.Add(new itemLstEventosPontoxJustifsPonto(responses[0].buffer.fieldAsInt[0],
                        responses[0].buffer.fieldAsString[1]));
                    responses[0].buffer.next();
                }

                listJustificativa.ItemsSource = tab;
            }
        }
    }
}
