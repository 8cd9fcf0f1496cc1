/*
 * Lets the user set up the server connection by going back to login, opening manual setup, or
 * scanning a QR code. A scanned code's JSON fills the shared `_config` and `_viewModel` fields,
 * then starts a connect.
 */
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace BeldaLor.Pages.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerConfig : ServerConfigBase
    {
        /// <summary>
        /// The server context goes to the base constructor before the XAML is built.
        /// </summary>
        public ServerConfig(string pServerContext) : base(pServerContext)
        {
            InitializeComponent();            
        }

        /// <summary>
        /// With no context given, an empty string is passed on.
        /// </summary>
        public ServerConfig() : this(string.Empty)
        {            
        }

        protected override bool internalInitialize()
        {
            App.statusBarService.setStatusBarColor((Xamarin.Forms.Color)Application.Current.Resources["ServerConfigPageBackground"]);
            return true;
        }

        private void btnCancel_Clicked(object pSender, EventArgs pE)
        {
            App.setMainPage(new UserLogin());
        }

        private void btnManuallySetup_Clicked(object pSender, EventArgs pE)
        {
            App.pushPage(new ServerConfigManual(), Navigation);
        }

        private async void btnLoadFromQrCode_Clicked(object pSender, EventArgs pE)
        {
            await ScreenUtils.ShowQrCodeScanner(new QrCodeRead((text) =>
            {
                try
                {
                    // Malformed or non-JSON text throws here and falls to the catch, which shows
                    // the invalid-code message.
                    _config = JObject.Parse(text).ToObject<ServerConnectionUserConfig>();

                    // Updating the view model and connecting are queued onto the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (_config != null)
                        {
                            _viewModel.serverAddress = _config.serverAddress;
                            _viewModel.tenantName = _config.tenantName;
                            // Reuses the original button sender, passing true with it.
                            doConnectClick(pSender, true);
                        }
                    });
                }
                catch (Exception)
                {
                    ScreenUtils.showException(getDisplayString("InvalidGAQrCode"));
                }           
            }), false);
        }
    }
}
