/*
 * Manual server setup page. The constructor copies the dispatcher URL and stored kiosk,
 * multi-tenancy and tenant values from the application properties into the view model before
 * InitializeComponent runs, so the bindings start with them. Its buttons then do one of four
 * things: run the connect logic, wipe the stored settings and go back to ServerConfig, unlock
 * kiosk mode after a password login, or open the KioskMode page. The application properties
 * dictionary and SecureStorage are the state these steps share, and each step saves it before
 * replacing the main page.
 */
using System;
using System.Collections.Generic;
using PelneRix.Client;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.PopUp;
using BeldaLor.Services;
using Xamarin.Essentials;

namespace BeldaLor.Pages.Configuration {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerConfigManual : ServerConfigBase {
        private readonly string _ServerContext;
        /// <summary>
        /// Changes made through this reference are kept only once SavePropertiesAsync is called.
        /// </summary>
        private IDictionary<string, object> _appProps = Application.Current.Properties;
        public ServerConfigManual(string pServerContext) : base(pServerContext) {
            _ServerContext = pServerContext;
            _viewModel.serverAddress = App.webDispatcherBaseUrl;
            // Kiosk values must be loaded first, because both visibility checks below read
            // KioskModeNotActive.
            FillConfigKioskMode();
            // The clear-settings button appears only when an address is already stored and kiosk
            // mode is off.
            if ((!String.IsNullOrEmpty(_viewModel.serverAddress.Trim()) && _viewModel.KioskModeNotActive)) {
                _viewModel.showClearSettingsButton = true;
            }
            // The tenant fields show only if the last server was marked multi-tenant, which is
            // stored as a bool, and kiosk mode is off.
            if (((_appProps.TryGetValue("lastServerIsMultiTenancy", out var lastServerIsMultiTenancy) && ((bool)lastServerIsMultiTenancy)) && _viewModel.KioskModeNotActive)) {
                _viewModel.showTenantConfig = true;
            }
            // The tenantName key alone switches the button to Connect, even if its value is blank.
            // A stored value of "  t1 " becomes "t1", while a whitespace-only value leaves
            // tenantName unset.
            if (_appProps.TryGetValue("tenantName", out var tenantName)) {
                _viewModel.nextStepButtonText = getDisplayString("Connect");
                if (!string.IsNullOrWhiteSpace((string)tenantName)) {
                    _viewModel.tenantName = tenantName.ToString().Trim();
                }
            }
            else {
                _viewModel.nextStepButtonText = getDisplayString("Next");
            }
            InitializeComponent();
        }
        public ServerConfigManual() : this(string.Empty) {
        }
        /// <summary>
        /// Resets the kiosk fields, then copies the stored values into them. A missing key gives
        /// null, and KioskModeActive stays false unless the stored flag parses as true.
        /// </summary>
        private void FillConfigKioskMode() {
            _viewModel.KioskModeDeviceId = "";
            _viewModel.KioskModeActive = false;
            _appProps.TryGetValue("KioskModeLogin", out var KioskModeLogin);
            _appProps.TryGetValue("KioskModePassword", out var KioskModePassword);
            _appProps.TryGetValue("KioskModeDeviceId", out var KioskModeDeviceId);
            _viewModel.KioskModeUser = (KioskModeLogin != null) ? KioskModeLogin.ToString() : null;
            _viewModel.KioskModePassword = (KioskModePassword != null) ? KioskModePassword.ToString() : null;
            _viewModel.KioskModeDeviceId = (KioskModeDeviceId != null) ? KioskModeDeviceId.ToString() : null;
            _appProps.TryGetValue("KioskModeActivate", out object KioskModeActivate);
            if (KioskModeActivate != null) {
                // The flag is parsed from its string form, so a stored bool true ("True") gives
                // true, and an unparseable value leaves false.
                Boolean.TryParse(KioskModeActivate.ToString(), out var kioskModeActive);
                _viewModel.KioskModeActive = kioskModeActive;
            }
        }
        private void btnNextStep_Clicked(object pSender, EventArgs pE) {
            doConnectClick(pSender, false);
        }
        private async void btnClearSettings_Clicked(object pSender, EventArgs pE) {
            // Cancelling the confirmation returns with nothing changed. ConfigureAwait(true) keeps
            // the following UI work on the UI thread.
            if (!await DisplayAlert(getDisplayString("ClearSettings"), getDisplayString("ClearSettingsConfirm"), getDisplayString("Delete"), getDisplayString("Cancel")).ConfigureAwait(true)) {
                return;
            }
            // These keys are overwritten with empty, zero or false values, while tenantName is
            // removed, so the next constructor shows "Next".
            _appProps["dispatcherBaseUrl"] = string.Empty;
            _appProps["lastPassword"] = string.Empty;
            _appProps["lastLogin"] = string.Empty;
            _appProps["lastLoginUserId"] = 0;
            _appProps["lastServerIsMultiTenancy"] = false;
            var biometricService = new Services.Biometric();
            await biometricService.initialize();
            biometricService.resetBiometricsState();
            _appProps.Remove("tenantName");
            SecureStorage.Remove("lastLogin");
            SecureStorage.Remove("lastPassword");
            // Settings are saved before the page is replaced, so the reset survives a restart.
            await Application.Current.SavePropertiesAsync().ConfigureAwait(true);
            App.setMainPage(new NavigationPage(new ServerConfig()) { BarBackgroundColor = (Color)Application.Current.Resources["ServerConfigPageBackground"] });
        }
        private void BtnClearKioskMode_Clicked(object pSender, EventArgs pE) {
            // The popup is sized to half the height and 95% of the width of the current main page.
            Pages.PopUp.Popup ConfigSenha = new Popup(pSender) { HeightRequest = Application.Current.MainPage.Height * 0.5, WidthRequest = Application.Current.MainPage.Width * 0.95, animationType = PopupAnimationType.patSlideFromRight };
            ConfigSenha.contentTemplate = new DataTemplate(() => {
                return new LockByPassword(ConfigSenha, async (Senha) => {
                    // A connection is attempted only when the client is not already connected. If
                    // the attempt fails, nothing happens and the popup stays open.
                    ExecutionResult connection = ExecutionResult.reError;
                    if (!App.client.connected)
                        connection = (await App.client.serverConnect("")).Item1;
                    if (App.client.connected || connection.Equals(ExecutionResult.reOK)) {
                        _appProps.TryGetValue("KioskModeLogin", out var KioskUser);
                        _appProps.TryGetValue("tenantName", out var tenantName);
                        try {
                            // The password typed in is checked by logging in as the stored kiosk
                            // user with the stored tenant. On success, the saved credentials and
                            // device id are removed, kiosk mode is turned off and saved, and the
                            // user goes to UserLogin. A failed login or any exception shows
                            // InvalidPassword.
                            if (await App.client.login(KioskUser.ToString().Trim(), Senha, tenantName.ToString().Trim(), "", -1)) {
                                SecureStorage.Remove("lastLogin");
                                SecureStorage.Remove("lastPassword");
                                SecureStorage.Remove("KioskModeDeviceId");
                                _appProps["KioskModeActivate"] = false;
                                await Application.Current.SavePropertiesAsync().ConfigureAwait(true);
                                App.setMainPage(new UserLogin());
                            }
                            else {
                                ScreenUtils.showException(LocalizationExtension.getDisplayString("InvalidPassword"));
                            }
                        }
                        catch {
                            ScreenUtils.showException(LocalizationExtension.getDisplayString("InvalidPassword"));
                        }
                        // Once connected, the popup closes whether or not the login succeeded.
                        ConfigSenha.closePopup();
                    }
                });
            });
            ConfigSenha.showPopup();
        }
        private void BtnSaveKioskMode_Clicked(object pSender, EventArgs pE) {
            // Opens the KioskMode page with the server context and the current kiosk values from
            // the view model.
            App.setMainPage(new KioskMode(_ServerContext, _viewModel.KioskModeUser, _viewModel.KioskModePassword, _viewModel.KioskModeDeviceId));
        }
    }
}
