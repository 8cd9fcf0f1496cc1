/*
 * Code-behind for the app settings screen. The constructor builds the view model and uses a stored
 * application property to decide whether the privacy-term option is shown. Page initialization
 * starts the view model's asynchronous load without waiting for it. Each tap handler does one of
 * four things: pushes a page, replaces the main page (kiosk mode), calls a platform service, or
 * opens a popup. While a popup is prepared, a full-page activity indicator is shown, and a finally
 * block always hides it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaLor.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Pages.PopUp;
using PelneRix.Utils;
using BeldaLor.PlatformServices;
using BeldaLor.Pages.DigitalSignature;
using BeldaLor.Pages.PrivacyTerm;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.SecurityQuestions;
using BeldaLor.Pages.MessageBoardSettings;
using BeldaLor.Pages.Ombudsman;
using Plugin.StoreReview;

namespace BeldaLor.Pages.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettings : ContentPageBase
    {
        /// <summary>
        /// Binding context for the page; the ombudsman popup also receives this same instance.
        /// </summary>
        private AppSettingsViewModel _viewModel;
        private readonly string _ServerContext;

        public AppSettings(string pServerContext) : base(pServerContext)
        {
            _viewModel = new AppSettingsViewModel();
            _ServerContext = pServerContext;

            // When the key is absent, showPrivacyTerm keeps its default. When present, the text
            // must be longer than three characters: "abc" gives false, "abcd" gives true.
            if (Application.Current.Properties.TryGetValue("TextPrivacyTermLGPD", out object termLGPDText))
            {
                _viewModel.showPrivacyTerm = termLGPDText.ToString().Length > 3;
            }

            // The switch control only exists after InitializeComponent, so the Toggled
            // subscription below must come after this call.
            InitializeComponent();
            BindingContext = _viewModel;
            ToggleBio.Toggled += swtBiometricAuth_Toggled;
        }

        /// <summary>
        /// Because this is async void, internalInitialize returns true before the view model's
        /// initialize completes, and the caller cannot observe its exceptions.
        /// </summary>
        private async void initTasks()
        {
            await _viewModel.initialize();
        }

        protected override bool internalInitialize()
        {
            initTasks();
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks) { }

        private async void clearTmpFilesClicked(object pSender, EventArgs pE)
        {
            // Nothing is cleared unless the user confirms the dialog.
            if (!await DisplayAlert(App.shortAppName, Translation.getValueFromResource("ClearTemporaryFilesConfirm"), Translation.getValueFromResource("Proceed"), Translation.getValueFromResource("Cancel")))
                return;

            showOrHideFullPageActivityIndicator(true);
            try
            {
                var fileService = DependencyService.Get<ISaveFileService>();
                // The "*" pattern is passed to clear temporary files, then the web cache is
                // cleared. If either call throws, the finally block still hides the indicator.
                await fileService.clearAllTemporaryFiles("*");
                await fileService.clearWebCache();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private async void appNameTapped(object pSender, EventArgs pE)
        {
            // Shows the sha and build info from the view model on two lines.
            await DisplayAlert(App.shortAppName, _viewModel.aboutInfo.sha + "\n" + _viewModel.aboutInfo.buildInfo, getDisplayString("Ok"));
        }

        private async void swtBiometricAuth_Toggled(object pSender, ToggledEventArgs pE)
        {
            // The initialized check skips toggles raised while the page is still setting up. Only
            // switching the option on shows the message; switching it off does nothing here.
            if (initialized && pE.Value)
            {
                await DisplayAlert(null, getDisplayString("BiometricLoginToggleEnable"), getDisplayString("Ok"));
            }
        }

        private void showPermissionsTapped(object pSender, EventArgs pE)
        {
            AppInfo.ShowSettingsUI();
        }

        private void showStoreTapped(object pSender, EventArgs pE)
        {
            // The iOS store id is used on iOS, and the Android id on every other platform.
            string appId = Device.RuntimePlatform == Device.iOS ? App.APP_ID_IOS : App.APP_ID_ANDROID;
            CrossStoreReview.Current.OpenStoreListing(appId);
        }

        private void storeSignatureTapped(object pSender, EventArgs pE)
        {
            App.pushPage(new DigitalSignatureStoreImage("")
            {
                Title = LocalizationExtension.getDisplayString("StoreDigitalSignature"),
            }, null);
        }

        private async void PrivacyTermLGPDClicked(object pSender, EventArgs pE)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                var popup = new Popup(pSender)
                {
                    CloseWhenBackgroundIsClicked = false,
                    animationDuration = 300,
                    animationType = PopupAnimationType.patSlideFromBottom
                };
                // The DataTemplate delays building the view until the popup needs it. The view
                // gets the popup itself and is opened with needAcceptTerm set to false.
                popup.contentTemplate = new DataTemplate(() =>
                {
                    return new PrivacyTermPopUpView(popup)
                    {
                        needAcceptTerm = false
                    };
                });
                // Yields once to the UI loop so the activity indicator has a chance to appear
                // before the popup is shown.
                await Task.Delay(1);

                popup.showPopup();
            }
            finally
            {
                // The indicator is hidden as soon as showPopup returns, not when the popup is
                // closed.
                showOrHideFullPageActivityIndicator(false);
            }
        }
        private async void ActiveKiosk(object pSender, EventArgs pE)
        {
            var Accept = await DisplayAlert(App.shortAppName, Translation.getValueFromResource("KioskModeConfirmation"), Translation.getValueFromResource("Proceed"), Translation.getValueFromResource("Cancel"));
            if (Accept)
            {
                // The flag is written and saved with SavePropertiesAsync before the main page is
                // replaced by the kiosk page.
                Application.Current.Properties["KioskModeActivate"] = true;
                await Application.Current.SavePropertiesAsync();
                App.setMainPage(new KioskMode(_ServerContext));
            }
        }

        private void SecurityQuestionsClicked(object pSender, EventArgs pE)
        {
            App.pushPage(new Questions(serverContext), null);
        }

        private async void MessageBoardSettingsClicked(object sender, EventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                var popup = new Popup(sender)
                {
                    CloseWhenBackgroundIsClicked = false,
                    animationDuration = 300,
                    animationType = PopupAnimationType.patSlideFromBottom
                };
                popup.contentTemplate = new DataTemplate(() =>
                {
                    return new MessageBoardSettingsView(popup);
                });
                await Task.Delay(1);

                popup.showPopup();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }

        }

        private async void MessageOmbudsman(object pSender, EventArgs pE)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                // The size comes from the current main page. For example, an 800 by 400 main page
                // gives a popup 680 high and 380 wide. CloseWhenBackgroundIsClicked is left at its
                // default here, unlike the other popups.
                var detail = new Popup(pSender)
                {
                    HeightRequest = Application.Current.MainPage.Height * 0.85,
                    WidthRequest = Application.Current.MainPage.Width * 0.95,
                    animationType = PopupAnimationType.patSlideFromRight
                };

                detail.contentTemplate = new DataTemplate(() =>
                {
                    return new SendMessagePopup(detail, _viewModel);
                });

                await Task.Delay(1);

                detail.showPopup();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }
    }
}
