/*
 * Reads a QR code with the camera, parses its text as JSON into a training record, and asks a
 * remote service to mark presence for it. Initialization creates the service client and then
 * starts the scan. The scanner popup's read handler checks the optional class id, calls the
 * service, and shows a toast for the result. On success it also raises the confirmation event, and
 * then it pops the page. Cancelling the scan, failing the class check or a service exception also
 * pops the page.
 */
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.OnBoarding.MarkPresence;
using PelneRix.RemoteComponents.OnBoarding.Training;
using BeldaLor.Helpers;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinUtils.Permissions;

namespace BeldaLor.Pages.OnBoarding.MarkPresence
{
    using Training = PelneRix.RemoteComponents.OnBoarding.Training.Training;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkPresence : ContentPageBase
    {
        #region Private Variables

        /// <summary>
        /// Handle passed to the remote presence call; stays 0 when the one-argument constructor is
        /// used.
        /// </summary>
        private uint _remoteHandle;
        /// <summary>
        /// Class id the scanned code must match; 0, the default, turns the check off, as does any
        /// negative value.
        /// </summary>
        private int _classId;
        /// <summary>
        /// Training record parsed from the last scanned QR text; it is sent to the service and its
        /// name fills the toast messages.
        /// </summary>
        protected Training _config;
        protected IMarkPresenceService _remote;

        #endregion

        #region Event Handlers
        /// <summary>
        /// Raised only when the service reports success, just before the page is popped.
        /// </summary>
        public event AfterPresenceConfirmed afterPresenceConfirmed;
        #endregion

        #region Constructors


        public MarkPresence(string pServerContext) : base(pServerContext)
        {
            InitializeComponent();
        }
        public MarkPresence(string pServerContext, uint pRemoteHandle) : base(pServerContext)
        {
            InitializeComponent();
           
            this._remoteHandle = pRemoteHandle;
        }


        /// <summary>
        /// MarkPresence Constructor: This constructor is used when the scanned QR code must belong to a specific class
        /// </summary>
        /// <param name="pServerContext"></param>
        /// <param name="pRemoteHandle"></param>
        /// <param name="pClassId"></param>
        public MarkPresence(string pServerContext, uint pRemoteHandle, int pClassId) : base(pServerContext)
        {
            InitializeComponent();

            this._remoteHandle = pRemoteHandle;
            this._classId = pClassId;
        }


        #endregion

        #region Override Methods

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        protected override bool internalInitialize()
        {
            // _remote must be set before callCodeReader runs, because the read handler calls it.
            _remote = new MarkPresenceRemote(App.client, string.Empty);

            // callCodeReader is async void, so initialization returns true without waiting for the
            // scan.
            callCodeReader();

            return true;
        }
        #endregion


        #region Methods

        private void doBackPage()
        {
            // Used on cancel, on class mismatch, on service exceptions and after every service
            // result; the pop is not awaited.
            App.getNavigationPage().PopAsync();
        }

        /// <summary>
        /// Being async void, its exceptions cannot reach the caller, so the outer catch swallows
        /// any thrown by the permission check or the popup push.
        /// </summary>
        private async void callCodeReader()
        {
            try
            {

                if (await PermissionUtil.hasCameraPermissionAsync())
                {
                    Page page = Application.Current.MainPage;

                    // The popup is sized to the current main page's width and height.
                    var scanner = new Helpers.QrCodeScanner(false)
                    {
                        WidthRequest = page.Width,
                        HeightRequest = page.Height
                    };

                    scanner.onQrCodeRead += delegate (string text)
                    {
                        try
                        {
                            // Text that is not a JSON object throws here and is reported as an
                            // invalid code below; in that case the page is not popped.
                            this._config = JObject.Parse(text).ToObject<Training>();

                            // The UI work and the remote call are queued on the main thread, since
                            // the read callback may arrive on another thread.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (this._config != null)
                                {
                                    // The class is only checked when a class id was given
                                    if (this._classId > 0 && this._config.idClassTraining != this._classId)
                                    {
                                        // Example: with _classId 12 and idClassTraining 15, this
                                        // toast shows and the page closes without calling the
                                        // service.
                                        ScreenUtils.showOkToast(getDisplayString("InvalidGAQrCode"), 5000);
                                        doBackPage();
                                        return;
                                    }

                                    bool retcode;
                                    string reasoncode;
                                    // A service exception shows its message and leaves the page,
                                    // so retcode is never read in that case.
                                    try
                                    {
                                        (retcode, reasoncode) = await this._remote.doMarkPresence(this._remoteHandle, this._config, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        ScreenUtils.showException(ex.Message);
                                        doBackPage();
                                        return;
                                    }

                                    // retcode true means presence was marked; otherwise reasoncode
                                    // picks the message, and any reason other than AlreadySigned
                                    // falls back to the not-found toast.
                                    if (retcode)
                                    {
                                        ScreenUtils.showOkToast(string.Format(getDisplayString("PresenceConfirmed"), this._config.trainingName), 5000);
                                        afterPresenceConfirmed?.Invoke();
                                    }
                                    else if(reasoncode == "AlreadySigned")
                                    {
                                        ScreenUtils.showOkToast(string.Format(getDisplayString("AlreadySigned"), this._config.trainingName), 5000);
                                    }
                                    else
                                    {
                                        ScreenUtils.showOkToast(getDisplayString("TrainingClassNotFound"), 5000);
                                    }
                                    // Reached for all three service outcomes.
                                    doBackPage();                                    
                                }
                            });
                        }
                        catch (Exception)
                        {
                            // This catch covers only parsing; exceptions inside the queued
                            // main-thread lambda are not caught here.
                            ScreenUtils.showException(getDisplayString("InvalidGAQrCode"));
                        }

                    };

                    scanner.onQrCodeCanceled += delegate ()
                    {
                        // Cancelling the scan leaves the page without calling the service.
                        doBackPage();
                    };

                    await PopupNavigation.Instance.PushAsync(scanner, true);
                }
                else
                {
                    // Without camera permission only an error is shown, and the page stays open.
                    ScreenUtils.showException(getDisplayString("ToUseQrCodeMustAllowCamera"));

                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
