/*
 * A full-screen page that plays onboarding web video sized to 16:9 and hides the status bar while
 * it is visible. On Android it removes itself from the navigation stack when the device turns back
 * to portrait.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingWebviewLandscape : ContentPageBase
    {
        /// <summary>
        /// Guards the portrait check so that later size changes cannot pop the page again.
        /// </summary>
        bool _canPop = true;
        public OnBoardingWebviewLandscape(string pSeverContext, HtmlWebViewSource pWebSourceFullScreen) : base(pSeverContext)
        {
            InitializeComponent();

            double width = Application.Current.MainPage.Width;
            // The height keeps a 16:9 ratio to the main page width, so a width of 640 gives a
            // height of 360.
            double heigth = (width * 9) / 16;
            videoWv.WidthRequest = width;
            videoWv.HeightRequest = heigth;
            videoWv.Source = pWebSourceFullScreen;
            _canPop = true;
        }

        protected override void internalFinalize(System.Collections.Generic.List<System.Threading.Tasks.Task> pEndTasks)
        {

        }

        protected override bool internalInitialize()
        {

            return true;
        }
        protected override async void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Size allocation can fire several times during a rotation, so the flag is cleared
            // before awaiting and the page is popped only once.
            if (Device.RuntimePlatform.Equals("Android") && width < height && _canPop)
            {
                _canPop = false;
                await (App.getNavigationPage() as NavigationPage)?.PopAsync();
            }
        }

        protected override void OnAppearing()
        {
            App.statusBarService.hideStatusBar();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Brings back the status bar that OnAppearing hid, so the page it returns to has its
            // normal chrome.
            App.statusBarService.showStatusBar();
        }
    }
}
