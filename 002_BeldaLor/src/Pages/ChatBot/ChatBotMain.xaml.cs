/*
 * Page hosting a WebView for the server's mobile chatbot page. Before loading it, the constructor
 * clears that URL's cookies and writes the current session's handles and ids as cookies, so the
 * page opens with the app's session values. On iOS the WebView's bottom margin is set to the
 * negative safe-area padding, so it extends into the bottom inset.
 */
using PelneRix.Buffer;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;

using BeldaLor.PlatformServices;
using PelneRix.Client;

namespace BeldaLor.Pages.ChatBot
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatBotMain : ContentPage
    {
        private IWebViewCookiesService _cookieManager = DependencyService.Get <IWebViewCookiesService>();

        /// <summary>
        /// Resolved relative to serverAddress; per Uri rules, the last path segment of that address
        /// is replaced unless it ends in a slash.
        /// </summary>
        private readonly Uri dashUri = new Uri(new Uri(App.client.serverAddress), "mainMobileChatBot.html");
        public ChatBotMain()
        {
            InitializeComponent();

            // Cleared first so cookies from an earlier session do not remain beside the new
            // values.
            _cookieManager.removeAllCookies(dashUri.AbsoluteUri);
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "WAHandle", App.employeeWorkArea.remoteHandle.ToString());
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "SessionID", App.client.dispatcherSessionId);
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "ts", App.client._sessionCookie);
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "tsc", App.client._sessionCookie);
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "intf", App.client.webWorkareaId.ToString());
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "perfilId", App.client.userProfileId.ToString());
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "userId", App.client.idUser.ToString());
            _cookieManager.setCookieValue(dashUri.AbsoluteUri, "httpReferrer", "mainMobileChatBot.html");

            WebViewChatBot.Source = new UrlWebViewSource { Url = dashUri.AbsoluteUri };

            if (Device.RuntimePlatform == Device.iOS)
            {
              double fBottomPadding = App.statusBarService.getSafeAreaPadding().Bottom;
              // The margin is negated, e.g. a 34 bottom padding gives a margin of -34.
              WebViewChatBot.Margin = new Thickness(0, 0, 0, fBottomPadding*-1);

            }

        }
    }
}
