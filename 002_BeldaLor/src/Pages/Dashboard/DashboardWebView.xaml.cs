/*
 * Shows one dashboard in a WebView by loading a server page for it. The page address is built from
 * the client's session, language and user name, plus the dashboard id and server context given to
 * the constructor. Free rotation is allowed while the page is open, and portrait is forced again
 * when it is finalized. The activity indicator stays up until the web content finishes navigating.
 */
using PelneRix;
using BeldaLor.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardWebView : ContentPageBase
    {
        private int _dashboardId;

        public DashboardWebView(int pDashboardId, string pSeverContext) : base(pSeverContext)
        {
            _dashboardId = pDashboardId;
            InitializeComponent();
            App.ForceOrientationUser();
        }

        protected override bool internalInitialize()
        {
            // The indicator stays visible after initialization, and webviewNavigated hides it once
            // the page has loaded.
            canHideActivityIndicatorAfterInitialize = false;

            // Pointed address 'baseAddress/.net/MobileDashBoard.aspx'
            var baseUri = new System.Uri(App.client.serverAddress);
            // The language enum is sent as its numeric byte value.
            var urlCustomer = new System.Uri(baseUri, ".net/MobileDashBoard.aspx?SessionID=" + App.client.dispatcherSessionId
                + "&" + string.Format("id={0}&", _dashboardId)
                + string.Format("language={0}&", (byte)App.client.language)
                + "userName=" + App.client.userName + "&ConnectionContext=" + serverContext);
            webview.Source = new UrlWebViewSource { Url = urlCustomer.AbsoluteUri };

            if (Device.RuntimePlatform == Device.iOS)
            {
                double bottom = App.statusBarService.getSafeAreaPadding().Bottom;

                // Negative Margin that will allow WebView to go to the very bottom of the screen.
                webview.Margin = new Thickness(0, 0, 0, -bottom);
            }
            return true;

        }

		protected override void internalFinalize(List<Task> pEndTasks)
        {
            // This undoes the ForceOrientationUser call made in the constructor.
            App.ForceOrientationPortrait();
		}

		private void webviewNavigated(object pSender, WebNavigatedEventArgs pE)
		{
			showOrHideFullPageActivityIndicator(false);
		}

    }
}
