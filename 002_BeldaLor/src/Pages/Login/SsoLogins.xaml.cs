/*
 * Provides a login page that runs single sign-on in a cookie-aware web view and turns the result
 * into an app session. The constructor clears identity-provider cookies. Navigated waits for a
 * LoginBySSO or LoginByTicket page. It checks the "mobileb" cookie, swaps the FedAuth cookies for
 * the web view's header values and passes the cookie set to App.client.loginSso. It then loads
 * user data and opens MainPage. Navigating intercepts main.html for an already logged-in client.
 * Any failure shows an error and returns to UserLogin.
 */
using PelneRix.Utils;
using BeldaLor.CustomUIComponents.WebView;
using BeldaLor.Helpers;
using BeldaLor.Pages.MainAppPage;
using BeldaLor.PlatformServices;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SsoLogins : Login
    {
        private IWebViewCookiesService _cookieManager = DependencyService.Get<IWebViewCookiesService>();
        public SsoLogins(LoginViewModel pViewModel, string pServerContext) : base(pServerContext)
        {
            BindingContext = pViewModel;
            // Runs before InitializeComponent so the web view starts with no cookies for the
            // identity provider host.
            _cookieManager.removeAllCookies(new Uri(App.client.idpUrl).Host);
            InitializeComponent();
            // Starts with an empty header set, so only entries added after construction are later
            // copied into cookies.
            SSOWebView.headers.Clear();
        }

        /// <summary>
        /// This page needs no extra cleanup on finalize, and initialization always reports success.
        /// </summary>
        protected override void internalFinalize(System.Collections.Generic.List<Task> pEndTasks)
        {
        }

        protected override bool internalInitialize()
        {
            return true;
        }

        private async void sSOWebView_Navigated(object pSender, WebNavigatedEventArgs pE)
        {
            try
            {
                Uri baseUri = new Uri(App.client.idpUrl);
                string url = ((UrlWebViewSource)pE.Source).Url;
                string host = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? new Uri(url).Host : url;

                if (pSender is CookieWebView wv)
                {
                    if (pE.Result.Equals(WebNavigationResult.Failure))
                    {
                        sSoWebView_NavigationFailure(wv, url);
                        return;
                    }

                    if (pE.Result.Equals(WebNavigationResult.Success))
                    {
                        // Continues once navigation has left the identity provider host, or
                        // whenever the configured provider URL is itself a ".net/index.ashx/login"
                        // address. Comparisons ignore case.
                        if (!url.ToUpper().Contains(baseUri.Host.ToUpper()) || baseUri.AbsoluteUri.ToLower().Contains(".net/index.ashx/login"))
                        {
                            // Only these two landing pages complete the login; every other
                            // successful navigation is ignored.
                            if (url.ToUpper().Contains(".net/index.ashx/LoginBySSO".ToUpper()) || url.ToUpper().Contains(".net/index.ashx/LoginByTicket".ToUpper()))
                            {
                                string mobile = string.Empty;
                                // An absent "mobileb" cookie leaves mobile empty, which the next
                                // check treats as a failed connection.
                                if ((await _cookieManager.getCookiesAsync(host))["mobileb"] != null)
                                {
                                    mobile = (await _cookieManager.getCookiesAsync(host))["mobileb"].Value;
                                }

                                if (string.IsNullOrEmpty(mobile))
                                {
                                    ScreenUtils.showException(Translation.getValueFromResource("UnableToConnect"));
                                    App.setMainPage(new UserLogin());
                                    return;
                                }

                                try
                                {
                                    _cookieManager.setCookiesPolicy(wv);
                                    LoginViewModel vm = (LoginViewModel)wv.BindingContext;
                                    wv.IsVisible = false;

                                    // Removes both FedAuth cookies first, then copies every header
                                    // except fedauth-named ones into cookies. The cookie set sent
                                    // to loginSso therefore carries no FedAuth values.
                                    await _cookieManager.removeCookieAsync(url, "FedAuth");

                                    await _cookieManager.removeCookieAsync(url, "FedAuth1");
                                    foreach (var item in wv.headers)
                                    {
                                        if (!item.Key.ToLower().Contains("fedauth"))
                                        {
                                            _cookieManager.setCookieValue(url, item.Key, item.Value);
                                        }
                                    }
                                    // The tenant comes from the web view's view model; the empty
                                    // string and -1 are passed unchanged.
                                    await App.client.loginSso(vm.tenantName, (await _cookieManager.getCookiesAsync(host)), "", -1);
                                    await PostLoginActions();

                                    // The lambda needs its own catch because exceptions thrown in
                                    // the posted action are not caught by the enclosing try.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        try
                                        {
                                            App.statusBarService.updateStatusBarColor();
                                            App.setMainPage(new MainPage());
                                        }
                                        catch (Exception lEx)
                                        {
                                            ScreenUtils.showException(lEx);
                                            App.setMainPage(new UserLogin());
                                        }
                                    });
                                }
                                catch (Exception lEx)
                                {
                                    ScreenUtils.showException(lEx);
                                    App.setMainPage(new UserLogin());
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early returns, so the activity indicator never
                // stays visible.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private async Task PostLoginActions()
        {
            // Settings are awaited before anything else. saveLastLoginInfo is async void, so the
            // steps after it do not wait for its property save.
            await loadUserSettings().ConfigureAwait(true);
            saveLastLoginInfo();

            SaveConfigTimesheet();
            // Uses the stored "devicename" property when present, otherwise an empty name.
            SavePushIdent(App.client.userName, DependencyService.Get<ISettingsService>().GetPushID(),
                _appProps.ContainsKey("devicename") ? (string)_appProps["devicename"] : "");
            await loadUserWorkareas().ConfigureAwait(true);
            SendOfflineEntrys(false);
            await GetBadgeQtdPendingGrid();
            await GetDigitalDocumentQtyGrid();
        }

        /// <summary>
        /// Records the signed-in user's name and id so the next launch can read them, then persists
        /// the application properties.
        /// </summary>
        private async void saveLastLoginInfo()
        {
            _appProps["lastLogin"] = App.client.userName;
            _appProps["lastLoginUserId"] = App.client.idUser;
            await Application.Current.SavePropertiesAsync();
        }

        private async void sSOWebView_Navigating(object pSender, WebNavigatingEventArgs pE)
        {
            try
            {
                string url = ((UrlWebViewSource)pE.Source).Url;
                string host = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? new Uri(url).Host : url;
                // A navigation to main.html is cancelled and the view hidden. Without a logged-in
                // client the page simply stays hidden.
                if (pSender is CookieWebView wv && pE.Url.ToUpper().Contains("main.html".ToUpper()))
                {
                    pE.Cancel = true;
                    wv.IsVisible = false;

                    if (App.client.loggedIn)
                    {
                        await loadUserSettings().ConfigureAwait(true);
                        await loadUserWorkareas().ConfigureAwait(true);
                        App.statusBarService.updateStatusBarColor();
                        App.setMainPage(new MainPage());
                    }
                }
            }
            catch (Exception lEx)
            {
                showOrHideFullPageActivityIndicator(false);
                ScreenUtils.showException(lEx);
                App.setMainPage(new UserLogin());
            }
        }

        /// <summary>
        /// pError holds the URL whose navigation failed; it is shown as the message before
        /// returning to UserLogin.
        /// </summary>
        private void sSoWebView_NavigationFailure(object pSender, string pError)
        {
            ScreenUtils.showException(pError);
            App.setMainPage(new UserLogin());
            showOrHideFullPageActivityIndicator(false);
        }
    }

}
