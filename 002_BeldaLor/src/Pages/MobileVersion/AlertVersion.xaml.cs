/*
 * Checks the installed app version against limits returned by a web service, and provides a view
 * that offers the user an update. DoVerify fetches a minimum and a current version and returns
 * (true, true) when the installed version is below the minimum, or (true, false) when it is only
 * below the current one. AlertVersion binds to an AlertVersionModel whose text depends on the
 * OnlyAlert flag it is given. Its buttons either close the host Popup or open the platform's store
 * page.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MobileVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AlertVersion : ContentView
    {
        private readonly AlertVersionModel _ViewModel;
        private readonly Popup _PopUp;
        /// <summary>
        /// When OnlyAlert is true, the view shows the text from the "UpdateVersion" key; when
        /// false, it shows the text from the "ObrigatoryUpdateVersion" key.
        /// </summary>
        public AlertVersion(Popup PopUp, bool OnlyAlert)
        {
            _PopUp = PopUp;
            InitializeComponent();
            _ViewModel = new AlertVersionModel();
            // The binding context is set before OnlyAlert and TextUpdateAlert are assigned, so the
            // view relies on those setters raising change notifications to show the values.
            this.BindingContext = _ViewModel;
            _ViewModel.OnlyAlert = OnlyAlert;
            _ViewModel.TextUpdateAlert = OnlyAlert ? "UpdateVersion".getDisplayString() : "ObrigatoryUpdateVersion".getDisplayString();
        }
        private void BtLater_Clicked(object sender, EventArgs e)
        {
            _PopUp.closePopup();
        }
        private void BtUpdate_Clicked(object sender, EventArgs e)
        {
            String URL = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID";
            if (Device.RuntimePlatform == "iOS")
            {
                URL = "https://apps.apple.com/br/app/tallario-mobile/idYOUR_APP_STORE_ID";
            }
            // The returned task is discarded, so the click handler does not wait for the browser,
            // and any failure to open it is not observed here.
            _ = Browser.OpenAsync(URL, BrowserLaunchMode.SystemPreferred).ConfigureAwait(true);
        }

        public VisualElement getTitleElement() => lblTitulo;
    }
    /// <summary>
    /// Each setter raises a change notification on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public class AlertVersionModel : BaseViewModel
    {
        private bool _OnlyAlert = false;
        public bool OnlyAlert
        {
            get { return _OnlyAlert; }
            set
            {
                _OnlyAlert = value;
                notifyPropertyChanged(nameof(OnlyAlert));
            }
        }
        private string _TextUpdateAlert = "";
        public string TextUpdateAlert
        {
            get { return _TextUpdateAlert; }
            set
            {
                _TextUpdateAlert = value;
                notifyPropertyChanged(nameof(TextUpdateAlert));
            }
        }
    }
    public class VerifyMobileVersion
    {
        public static async Task<(bool HasUpdate, bool Obrigatory)> DoVerify()
        {
            try
            {
                bool TempHasUpdate = false;
                bool TempObrigatory = false;
                var TempDictonaryService = new Dictionary<string, string>();
                (bool transactionSuccess, string transactionContent) = await App.client.transactionExecuteWebServices("ClientsCustomInfo/getVersionMobile", TempDictonaryService);
                if (transactionSuccess)
                {
                    var TempMobileVersionResponse = JsonConvert.DeserializeObject<MobileVersionResponse>(transactionContent);

                    // A response that is not successful, or that has a zero or negative version,
                    // leaves both flags false.
                    if (TempMobileVersionResponse.Sucess && TempMobileVersionResponse.MinVersion > 0 && TempMobileVersionResponse.CurrentVersion > 0)
                    {
                        // Parses with the invariant culture, so "1.5" reads as 1.5 whatever the
                        // device culture. A version with more than one dot does not parse and
                        // gives no update.
                        if (float.TryParse(AppInfo.VersionString, NumberStyles.Float, CultureInfo.InvariantCulture, out float t))
                        {

                            // Example with MinVersion 1.5 and CurrentVersion 2.0: an installed 1.2
                            // gives a mandatory update, 1.7 gives an optional one, and 2.0 gives
                            // none.
                            if (t < TempMobileVersionResponse.MinVersion)
                            {

                                TempHasUpdate = true;
                                TempObrigatory = true;
                            }
                            else if (t < TempMobileVersionResponse.CurrentVersion)
                            {

                                TempHasUpdate = true;
                                TempObrigatory = false;
                            }
                        }
                    }
                }
                return (TempHasUpdate, TempObrigatory);
            }
            catch
            {
                // Any exception, including a null deserialized response, is reported as no update.
                return (false, false);
            }
        }
    }

    /// <summary>
    /// Target of JSON deserialization, so the property names must match the keys the service
    /// returns.
    /// </summary>
    public class MobileVersionResponse
    {
        public bool Sucess { get; set; }
        public float MinVersion { get; set; }
        public float CurrentVersion { get; set; }
    }
}
