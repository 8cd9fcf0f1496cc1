/*
 * Shows the logged-in user's authentication factors (e-mail, push, SMS) as buttons and requests
 * that a code be sent through the one the user picks. The constructor stores the popup, the owning
 * login page and the client's authentication-factor handle, builds the XAML, then starts loading
 * the factor list. A click turns the button's CommandParameter into a factor and sends it with the
 * user id. The reply gives back a UID string. The popup is then closed and the UID is handed to
 * the owner's DoAuthenticationFactor.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.PopUp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Password
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationFactorResendCode : ContentView
    {
        readonly Popup _Popup;
        readonly UserLogin _Owner;
        readonly uint _HwdAuthentcation;
        public AuthenticationFactorResendCode(Popup pPopup, UserLogin pOwner)
        {
            _Popup = pPopup;
            _Owner = pOwner;
            // The handle is read once here and reused by both transactions below.
            _HwdAuthentcation = (uint)App.client.AuthenticationFactor;
            InitializeComponent();
            // CarregaListaFatores is async void, so the constructor returns before the list
            // arrives. The buttons keep their XAML visibility until the reply comes, and errors
            // are shown through ScreenUtils instead of reaching the caller.
            CarregaListaFatores();
        }

        /// <summary>
        /// Envia Fator de Autenticação Selecionado pelo usuário
        /// </summary>
        /// <returns>UID</returns>
        private async System.Threading.Tasks.Task<string> EnviaFatorSelecionado(TAuthenticationFactors pFatorSelecionado)
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, App.client.idUser);
                Buf.writeIntField(false, (int)pFatorSelecionado);
                var request = new[] { new RequestPair(1896153556, Buf) };
                var (result, received, message) = await App.client.simpleTransactionExecute(_HwdAuthentcation, request, new uint[] { 1896153556 }, -1);
                if (result != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(message);
                    // But_Clicked passes whatever this method returns, including this empty
                    // string, on to DoAuthenticationFactor.
                    return "";
                }
                // The UID is the first string field of the first record in the first reply buffer.
                received[0].buffer.first();
                return received[0].buffer.fieldAsString[0];
            }
        }
        /// <summary>
        /// Carrega Lista dos Fatores do usuario logado
        /// Somente apresenta os fatores que o usuario possui
        /// </summary>
        private async void CarregaListaFatores()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                var request = new[] { new RequestPair(1896153558, Buf) };
                var (result, received, message) = await App.client.simpleTransactionExecute(_HwdAuthentcation, request, new uint[] { 1896153558 }, -1);
                if (result != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(message);
                    return;
                }
                // The buttons are hidden only after a successful reply. Each record whose first
                // integer field matches a known factor then shows its button again, and other
                // values are ignored. For example, records afSMS and afEMail show Sms and Email
                // while Push stays hidden.
                But_Email.IsVisible = false;
                But_Push.IsVisible = false;
                But_Sms.IsVisible = false;
                received[0].buffer.first();
                while (!received[0].buffer.eof)
                {
                    switch ((TAuthenticationFactors)received[0].buffer.fieldAsInt[0])
                    {
                        case TAuthenticationFactors.afEMail:
                            But_Email.IsVisible = true;
                            break;
                        case TAuthenticationFactors.afPush:
                            But_Push.IsVisible = true;
                            break;
                        case TAuthenticationFactors.afSMS:
                            But_Sms.IsVisible = true;
                            break;
                    }
                    received[0].buffer.next();
                }
            }
        }
        /// <summary>
        /// Botão Clicado
        /// Solicitação de envio/reenvio de token para o fator de autenticação selecionado
        /// Chama DoAuthenticationFactor() na class UserLogin passando o UUID da transação para conclusão do processo
        /// </summary>
        async void But_Clicked(object sender, EventArgs e)
        {
            // CommandParameter must hold the integer text of a TAuthenticationFactors value,
            // because int.Parse throws on anything else.
            int typ = int.Parse(((Button)sender).CommandParameter.ToString());
            string uid = await EnviaFatorSelecionado((TAuthenticationFactors)typ);
            _Popup.animationType = PopupAnimationType.patSlideFromLeft;
            // The popup closes only after the send request has completed, and the owner is called
            // after that.
            _Popup.closePopup();
            _Owner.DoAuthenticationFactor(uid);
        }

        /// <summary>
        /// Returns the lblTitulo label defined in the XAML.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return this.lblTitulo;
        }
    }
}
