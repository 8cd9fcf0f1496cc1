/*
 * Shows the app's modal UI: error alerts, short toasts, and popups that ask the user for remarks,
 * a picked item, an app rating or credentials, or that open camera and QR views. Errors go through
 * showException, which sends the session-expired message to App.sessionExpired and otherwise hides
 * the page loading indicators and shows an alert on the main thread. Toasts are built in showToast
 * from a CustomStackLayout holding an icon label and a message label, plus an OK button when the
 * accessibility service is on. The request methods share one pattern: build a Popup, give it a
 * DataTemplate that returns the content, show it, await the content's tsc task, then close it and
 * return the result. Camera views are pushed through Rg.Plugins.Popup only after camera permission
 * is granted.
 */
using System;
using System.Threading.Tasks;
using PelneRix.Utils;
using FFImageLoading.Forms;
using BeldaLor.Pages;
using BeldaLor.Pages.Configuration;
using BeldaLor.Pages.PopUp;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

using ZXing.Net.Mobile.Forms;



namespace BeldaLor.Helpers {
    public static class ScreenUtils {
        /// <summary>
        /// Toast display time in milliseconds, since the value ends up in Task.Delay.
        /// </summary>
        public const int OK_TOAST_DEFAULT_DISPLAY_TIME = 2000;

        public static void showException(this String pMsg) {
            // A message containing this phrase, in any letter case, counts as an expired session:
            // App.sessionExpired runs and no alert is shown. Null or empty messages skip this
            // check and go on to the alert.
            if(!string.IsNullOrEmpty(pMsg) &&
                pMsg.IndexOf("User not logged or logged without database initialization",StringComparison.OrdinalIgnoreCase)>=0) {
                App.sessionExpired();
                return;
            }


            Page mMainPage =  Application.Current?.MainPage;
            // Top page of the navigation stack, or null when there is no navigation page or the
            // stack is empty; its activity indicator is hidden as well as the main page's.
            var stack = App.getNavigationPage()?.Navigation?.NavigationStack;
            Page currPage = stack != null && stack.Count > 0 ? stack[stack.Count - 1] : null;


            // With no main page there is nothing to show an alert on, so the error is dropped.
            if (mMainPage == null) {
                return;
            }

            // For example, pMsg "Timeout" gives a body of a newline, the translated "Error",
            // another newline, then "Timeout".
            String errorStr = "\n" + "Error".getDisplayString() + "\n" + pMsg;
            String okStr = "Ok".getDisplayString();

            // The indicator changes and the alert are queued to the UI thread, so callers on
            // background threads can use this; the method returns before the alert is shown.
            Device.BeginInvokeOnMainThread(async () => {
                (mMainPage as ContentPageBase)?.showOrHideFullPageActivityIndicator(false);
                (currPage as ContentPageBase)?.showOrHideFullPageActivityIndicator(false);
                // Display alert with Application title, messageText and ok button
                await mMainPage.DisplayAlert(App.shortAppName, errorStr, okStr).ConfigureAwait(false);
                return;
            });

        }

        /// <summary>
        /// Only the Message text is passed on, so it goes through the same session-expired check;
        /// pException must not be null.
        /// </summary>
        public static void showException(this Exception pException) {
            showException(pException.Message);
        }


        /// <summary>
        /// pAfterShow runs when the toast closes, by timer or button, not when it appears.
        /// </summary>
        public static void showOkToast(String pMessage, int pDisplayTime = ScreenUtils.OK_TOAST_DEFAULT_DISPLAY_TIME, Action pAfterShow = null) {
            showToast(pMessage, pDisplayTime, "\uF00C", pAfterShow);
        }

        /// <summary>
        /// Fixed 5000 ms display with its own icon glyph and no close callback.
        /// </summary>
        public static void showOfflineToast(String pMessage) {
            showToast(pMessage, 5000, "\uF11A");
        }

        /// <summary>
        /// Same as the offline toast apart from the icon glyph.
        /// </summary>
        public static void showErrorlineToast(String pMessage) {
            showToast(pMessage, 5000, "\uF00D");
        }




        /// <summary>
        /// The whole toast, including its construction, is queued to the main thread, so the call
        /// returns at once and its size is read when the callback runs.
        /// </summary>
        private static void showToast(String pMessage, int pDisplayTime, String pIconText, Action pAfterShow = null) {
            //becausde there is problem with toasts after login page show a toast, do it will all code into BeginInvokeOnMainThread, this will push it up
            Device.BeginInvokeOnMainThread(() => {
                // The -1 height is replaced further down by the full main page height.
                Popup popupDialog = new Popup(null) {
                    HeightRequest = -1,
                    animationType = PopupAnimationType.patSlideFromBottom,
                    BackgroundColor = Color.Transparent,

                };
                popupDialog.contentViewExtra = new DataTemplate(() => {
                    // Bottom padding uses the safe-area inset when it is positive, otherwise 20;
                    // an inset of 34 gives Thickness(0,20,0,34), an inset of 0 gives
                    // Thickness(0,20,0,20).
                    double sfPadding = App.statusBarService.getSafeAreaPadding().Bottom;
                    var popupInside = new CustomStackLayout {
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                        Padding = new Thickness(0,20,0,sfPadding >0? sfPadding:20)
                    };


                    // The glyph comes from pIconText and is drawn with the "fa-solid" font
                    // resource.
                    var doubleCheckIcon = new Label {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"],
                        FontSize = 40,
                        Text = pIconText,
                        MaxLines = 1,
                        TextColor = Color.FromHex("#A2A2A2")
                    };

                    // The message is limited to three lines, cut off at the end with truncation.
                    var titleLabel = new Label {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Start,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 18,
                        Text = pMessage,
                        MaxLines = 3,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        TextColor = Color.FromHex("#A2A2A2"),
                    };

                    // getTitleElement on the layout returns this message label.
                    popupInside.titulo = titleLabel;
                    popupInside.Children.Add(doubleCheckIcon);
                    popupInside.Children.Add(titleLabel);

                    // Screen readers read the message and skip the icon glyph.
                    AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
                    AutomationProperties.SetIsInAccessibleTree(doubleCheckIcon, false);

                    // With the accessibility service on, the toast is not closed by the timer, so
                    // this button gives the user a way to close it.
                    if (App.IsAccessibilityServiceIsOn()) {
                        Button btnOkToast = new Button();
                        btnOkToast.HorizontalOptions = LayoutOptions.FillAndExpand;
                        btnOkToast.VerticalOptions = LayoutOptions.FillAndExpand;
                        btnOkToast.FontSize = 18;
                        btnOkToast.Text = Translation.getValueFromResource("Ok");
                        btnOkToast.BackgroundColor = Color.Transparent;
                        btnOkToast.TextColor = (Color)Application.Current.Resources["SecondaryColor"];
                        btnOkToast.Clicked += (pSender, pE) => {
                            // The close is queued twice onto the main thread, so it runs on a
                            // later UI pass after the click handler has returned.
                            Device.BeginInvokeOnMainThread(() => {
                                Device.BeginInvokeOnMainThread(() => {
                                    popupDialog.closePopup();
                                });
                            });
                        };

                        popupInside.Children.Add(btnOkToast);
                    }


                    return popupInside;
                });

                // The popup covers the whole main page; the content layout uses EndAndExpand, so
                // the toast sits at the bottom.
                popupDialog.WidthRequest = Application.Current.MainPage.Width;
                popupDialog.HeightRequest = Application.Current.MainPage.Height;

                if (pAfterShow != null) {
                    // The callback is tied to onPopupClose, so it runs on close rather than after
                    // showPopup.
                    popupDialog.onPopupClose += (sender, e) => {
                        pAfterShow();
                    };
                }
                popupDialog.showPopup();

                //if accessibility is on give more time, user needs to press toast
                if (!App.IsAccessibilityServiceIsOn()) {
                    //dissmiss popup after a while
                    Task.Run(async () => {
                        // The wait runs on the thread pool, and the close is queued back to the UI
                        // thread.
                        await Task.Delay(pDisplayTime);

                        Device.BeginInvokeOnMainThread(() => {
                            popupDialog.closePopup();
                        });
                    });
                }
            });
        }

        /// <summary>
        /// The popup is sized as factors of the main page; on a 400 by 800 page the defaults give
        /// 360 by 680. Returns whether the task result was true, together with the remarks text
        /// held by the content.
        /// </summary>
        public static async Task<(bool, String)> requestUserRemarks(
                object pSender, String pTitle,
                String pSubtitle, String pAction,
                String pDefaultRemark, bool pRemarksRequired,
                String pRemarksRequiredMsg, double pScreenWidthFactor = 0.90, double pScreenHeightFavor = 0.85
                ) {

            var remarkPopup = new RequestRemarkPopup(
                new Popup(pSender) {
                    WidthRequest = Application.Current.MainPage.Width * pScreenWidthFactor,
                    HeightRequest = Application.Current.MainPage.Height * pScreenHeightFavor,
                    animationType = PopupAnimationType.patSlideFromRight
                },
                pTitle, pSubtitle, pAction, pDefaultRemark,
                pRemarksRequired, pRemarksRequiredMsg);

            // The template returns the same RequestRemarkPopup instance, so the remarks read after
            // the await come from the view the user edited.
            remarkPopup.mPopup.contentTemplate = new DataTemplate(() => {
                return remarkPopup;
            });

            remarkPopup.mPopup.showPopup();
            // Waits until the content completes its tsc task; the popup is then closed here before
            // the result is returned.
            bool res = await remarkPopup.tsc.Task;
            remarkPopup.mPopup.closePopup();

            return (res, remarkPopup.remarks);
        }


        /// <summary>
        /// Same flow as requestUserRemarks, returning the content's itemSelected instead of
        /// remarks; pItemSelected is passed on to the content.
        /// </summary>
        public static async Task<(bool, object)> requestUserPickItem(
                object pSender, String pTitle, object pItemsSource,
                DataTemplate pItemTemplate,
                double pScreenWidthFactor = 0.90, double pScreenHeightFavor = 0.85,
                DataTemplate pHeaderTemplate = null, DataTemplate pFooterTemplate = null, object pItemSelected = null) {

            var pickItemPopup = new PickItemPopup(
                new Popup(pSender) {
                    WidthRequest = Application.Current.MainPage.Width * pScreenWidthFactor,
                    HeightRequest = Application.Current.MainPage.Height * pScreenHeightFavor,
                    animationType = PopupAnimationType.patSlideFromRight,
                    Title = pTitle
                },
                pTitle, pItemsSource, pItemTemplate, pHeaderTemplate, pFooterTemplate, pItemSelected);

            pickItemPopup.mPopup.contentTemplate = new DataTemplate(() => {
                return pickItemPopup;
            });

            pickItemPopup.mPopup.showPopup();
            bool res = await pickItemPopup.tsc.Task;
            pickItemPopup.mPopup.closePopup();

            return (res, pickItemPopup.itemSelected);
        }

        /// <summary>
        /// Shows a full-page transparent popup and returns whichever option the RequestAppReview
        /// content sets on its tsc task.
        /// </summary>
        public static async Task<RequestAppReviewOption> requestAppRating() {
            Popup popup = new Popup(null) {
                WidthRequest = Application.Current.MainPage.Width,
                HeightRequest = Application.Current.MainPage.Height,
                BackgroundColor = Color.Transparent,
                animationType = PopupAnimationType.patSlideFromBottom
            };

            var reviewPopup = new RequestAppReview(popup);

            popup.contentViewExtra = new DataTemplate(() => {
                return reviewPopup;
            });

            popup.showPopup();

            // A 30-second timer on the main thread closes the popup; the returned value still
            // comes only from reviewPopup.tsc.
            Device.BeginInvokeOnMainThread(async () => {
                await Task.Delay(30000);
                popup.closePopup();
            });

            var res = await reviewPopup.tsc.Task;
            popup.closePopup();
            return res;
        }

        /// <summary>
        /// Pushes a full-page image view onto the Rg.Plugins.Popup stack with animation; being
        /// async void, callers cannot await it.
        /// </summary>
        public static async void showFullscreenImage(Byte[] pImgData) {

            FullPageImage img = new FullPageImage(pImgData) {
                WidthRequest = Application.Current.MainPage.Width,
                HeightRequest = Application.Current.MainPage.Height,
            };

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(img, true);
        }

        public static void PromptUserPass(Action<string, string> callback) {


            // The popup takes 50% of the main page height and 95% of its width.
            Popup ConfigSenha = new Popup(null) {
                HeightRequest = Application.Current.MainPage.Height * 0.50,  //50% of the screen heith
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight,
            };

            ConfigSenha.contentTemplate = new DataTemplate(() => {
                // When the content reports a user and password, the callback runs first and the
                // popup is closed after it.
                return new LockByUserPassword(ConfigSenha, (User, Pwd) => {
                    callback.Invoke(User, Pwd);
                    ConfigSenha.closePopup();
                });
            });

            ConfigSenha.showPopup();

        }

        /// <summary>
        /// Without camera permission nothing is shown and no message is given.
        /// </summary>
        public static async Task ShowRecognitionCamera(IRecognitionCamera pOwner) {
            if(await XamarinUtils.Permissions.PermissionUtil.hasCameraPermissionAsync()) {

                RecognitionCamera popupPage =  new RecognitionCamera(pOwner) {
                    WidthRequest = Application.Current.MainPage.Width,
                    HeightRequest = Application.Current.MainPage.Height,
                };
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage, true);
            }

        }

        /// <summary>
        /// With permission, the scanner fills the main page and pOnQrCodeRead is subscribed to its
        /// onQrCodeRead event before it is pushed; without permission a translated message is shown
        /// through showException.
        /// </summary>
        public static async Task ShowQrCodeScanner(QrCodeRead pOnQrCodeRead, bool UseFrontCameraIfAvailable) {

          

            try {
                if(await XamarinUtils.Permissions.PermissionUtil.hasCameraPermissionAsync()) {
                    var mainPage = Application.Current.MainPage;
                    QrCodeScanner pCameraPopup = new QrCodeScanner(UseFrontCameraIfAvailable) {
                        WidthRequest = mainPage.Width,
                        HeightRequest = mainPage.Height
                    };

                    pCameraPopup.onQrCodeRead += pOnQrCodeRead;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(pCameraPopup, true);
                    return;
                } else {
                    ScreenUtils.showException("ToUseQrCodeMustAllowCamera".getDisplayString());
                }
                

            } catch (Exception) {
                
            }

        }


        /// <summary>
        /// An empty string for either button text selects the translated "Ok" or "Cancel"; returns
        /// false when there is no main page, otherwise true only if the confirm button was pressed.
        /// </summary>
        public static async Task<bool> showConfirmationDialog(string pMessage, string pConfirmationButtonText = "", string pCancelButtonText = "") {

            Page mMainPage = Application.Current?.MainPage;

            if (mMainPage == null) {
                return false;
            }

            var confirmationButtonText = pConfirmationButtonText == "" ? "Ok".getDisplayString() : pConfirmationButtonText;
            var cancelButtonText = pCancelButtonText == "" ? "Cancel".getDisplayString() : pCancelButtonText;
            // ConfigureAwait(true) resumes on the captured context, unlike the alert in
            // showException.
            var isConfirm = await mMainPage.DisplayAlert(App.shortAppName, pMessage, confirmationButtonText, cancelButtonText).ConfigureAwait(true);

            return isConfirm;
        }
    }
}
