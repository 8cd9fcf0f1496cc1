/*
 * A modal view shows a job vacancy's details and lets the user apply for it. The constructor
 * copies the vacancy data it is given into the view model that serves as the binding context,
 * formatting the salary and decoding the letter bytes along the way. Confirming writes the vacancy
 * id and the presentation text into an RPC buffer and sends it as a single transaction through
 * App.client. On success the modal closes; otherwise the error is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Utils;
using BeldaLor.Pages.PopUp;

namespace BeldaLor.Pages.SelectionProcess {
    /// <summary>
    /// Detalhes da Vaga
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionProcessDetailPopup : ContentView {
        /// <summary>
        /// Bound as BindingContext, so every value set on it in the constructor reaches the XAML
        /// bindings.
        /// </summary>
        SelectionProcessModel _viewModel;
        string _serverContext;
        Popup _popup;
        public string _Nome;

        /// <summary>
        /// Setting this raises PropertyChanged so that bindings to Nome refresh.
        /// </summary>
        public String Nome {
            get {
                return _Nome;
            }
            set {
                _Nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }

        /// <summary>
        /// This is the application-wide property dictionary, which persists only after
        /// SavePropertiesAsync is called.
        /// </summary>
        private IDictionary<string, object> _appProps = Xamarin.Forms.Application.Current.Properties;

        public SelectionProcessDetailPopup(Popup popup, SelectionProcessModel viewModel, string serverContext, string pTitulovaga, string pSalario, DateTime pDataPublicacao, string pLocal, int pCdiVaga, int pTipoResumo, byte[] pcarta) {
            this._popup = popup;
            this._viewModel = viewModel;
            this._serverContext = serverContext;
            BindingContext = _viewModel;


            _viewModel.titulovaga = pTitulovaga;

            // An empty salary shows a translated placeholder. Any other value is parsed and
            // formatted as currency with two decimals, so "1500" becomes "R$ 1.500,00" under
            // pt-BR.
            if (pSalario == "")
                _viewModel.Salario = Translation.getValueFromResource("FillData");
            else
                _viewModel.Salario = Convert.ToDouble(pSalario).ToString("C2", CultureInfo.CurrentCulture);


            _viewModel.DataPublicacao = pDataPublicacao;
            _viewModel.local = pLocal;
            _viewModel.cdivaga = pCdiVaga;

            // A null letter becomes an empty string; otherwise the bytes are decoded with the
            // platform's default encoding.
            if (pcarta == null)
                _viewModel.carta = "";
            else
                _viewModel.carta = System.Text.Encoding.Default.GetString(pcarta);


            // Only summary type 1 enables the button.
            if (pTipoResumo == 1)
                _viewModel.HabilitaBotao = true;
            else
                _viewModel.HabilitaBotao = false;

            InitializeComponent();
        }

        private void ClosePopup_Tapped(object sender, EventArgs e) {
            Navigation.PopModalAsync();
        }

        private void Add_Clicked(object sender, EventArgs e) {
            // The property is cleared and the save is started but not awaited before the modal
            // closes.
            _appProps["lastManualJustification"] = "";
            Xamarin.Forms.Application.Current.SavePropertiesAsync();
            Navigation.PopModalAsync();
        }

        private void ConfirmClick(object sender, EventArgs e) {
            RPCBuffer buf = new RPCBuffer();

            buf.rewrite(true);

            buf.writeIntField(true, this._viewModel.cdivaga);
            // Fields go in the order vacancy id, zero, then the presentation text typed by the
            // user.
            buf.writeIntField(false, 0);
            buf.writeStringField(false, Apresentation.Text);
            ConfirmSubscription(buf);
        }

        /// <summary>
        /// This is async void, so the try/catch here is the only place its exceptions are handled.
        /// </summary>
        async void ConfirmSubscription(RPCBuffer buf) {
            try {
                ExecutionResult           resultCode;
                RequestPair [] rqp = new RequestPair[] {
                    new RequestPair (1896050751, buf)
                };
                uint[] listOfReplies = new uint[] { 1896050751 };
                string exceptionRequested = null;

                (resultCode, _, _, exceptionRequested) = await App.client.simpleTransactionExecute("ProcessosSelecoesNewWebCon", _serverContext, rqp, listOfReplies, -1);
                if (resultCode == ExecutionResult.reOK) {
                    Helpers.ScreenUtils.showOkToast("Inscrição realizada com sucesso", 5000);
                    await Navigation.PopModalAsync();
                } else {
                    Helpers.ScreenUtils.showException(exceptionRequested);
                }
            } catch (Exception Ex) {
                // On any thrown exception, including transport errors, a toast shows the message
                // and the modal stays open.
                Helpers.ScreenUtils.showOkToast(Ex.Message, 5000);
            }
        }

        public VisualElement getTitleElement() {
            return lblTitulo;
        }
    }
}
