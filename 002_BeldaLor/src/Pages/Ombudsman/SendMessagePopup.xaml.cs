/*
 * Runs a popup view for sending a message, with the view model acting as the binding context and
 * holding the anonymity flag that the switch handler sets. On confirm, the flag, subject and
 * message text are packed into an RPCBuffer and sent as one request to "OuvidoriaScreenServer".
 * The popup passed in is closed after a successful result or when the user dismisses it. A failed
 * call is shown to the user instead of being thrown.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Helpers;
using BeldaLor.Pages.Configuration;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BeldaLor.Helpers.ScreenUtils;

namespace BeldaLor.Pages.Ombudsman
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMessagePopup : ContentView
    {
        AppSettingsViewModel _viewModel;
        Popup _popup;

        public string _Nome;

        public string Nome
        {
            get { return _Nome; }
            set { _Nome = value; OnPropertyChanged(nameof(Nome)); }
        }
        private IDictionary<string, object> _appProps = Application.Current.Properties;
        public SendMessagePopup(Popup popup, AppSettingsViewModel viewModel)
        {
            _popup = popup;
            _viewModel = viewModel;
            // Setting this before InitializeComponent lets the bindings built from the XAML
            // resolve against the shared view model.
            this.BindingContext = _viewModel;
            InitializeComponent();
        }

        void ClosePopup_Tapped(object sender, EventArgs e)
        {
            _popup.closePopup();
        }

        void Add_Clicked(object sender, EventArgs e)
        {
            // Clears the value stored under this key and closes without sending anything.
            _appProps["lastManualJustification"] = "";
            Application.Current.SavePropertiesAsync();
            _popup.closePopup();
        }

        void ConfirmClick(object sender, EventArgs e)
        {
            var buf = new RPCBuffer();
            // The fields below are written in a fixed order (flag, subject, message), so
            // reordering them changes the request that is sent.
            buf.rewrite(true);
            buf.writeBoolField(true, _viewModel.anonymousouvidoria);
            buf.writeStringField(false, SubjectText.Text);
            buf.writeStringField(false, Messagetext.Text);

            ConfirmSubscription(buf);
        }

        private async void ConfirmSubscription(RPCBuffer buf)
        {
            try
            {
                // The same function code is both the only entry in the function list and the key
                // of the single request pair that carries the buffer.
                var arrfuncs = new uint[] { 0x71190912 };
                var arr = new RequestPair[] { new RequestPair(0x71190912, buf) };
                // Only ret decides success, and zError feeds the else branch; cnt and pairs are
                // not used.
                var (ret, cnt, pairs, zError) = await App.client.simpleTransactionExecute("OuvidoriaScreenServer", "", arr, arrfuncs);

                if (ret == ExecutionResult.reOK)
                {
                    ScreenUtils.showOkToast("Mensagem enviada com sucesso");
                    await Task.Delay(1);
                    _popup.closePopup();
                }
                else
                    ScreenUtils.showException(zError);
            }
            catch (Exception ex)
            {
                // Exceptions from the call appear only as a toast with their message, and the
                // popup stays open.
                ScreenUtils.showOkToast(ex.Message);
            }
        }

        void SfSwitch_StateChanged(object sender, Syncfusion.XForms.Buttons.SwitchStateChangedEventArgs e)
        {
            // The view model keeps this state, and ConfirmClick reads it when it builds the
            // buffer.
            if (e.NewValue.Value)
                _viewModel.anonymousouvidoria = true;
            else
                _viewModel.anonymousouvidoria = false;
        }

        /// <summary>
        /// Returns the title label declared in the XAML.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
