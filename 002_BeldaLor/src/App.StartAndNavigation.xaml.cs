/*
 * Holds the app's shared state and its page changes. start builds the RPC client, then the process
 * monitor on top of it, and opens the database file in the background. It then picks the first
 * page from stored preferences. Pages reach these objects through static accessors. Each page
 * change goes through setMainPage, pushPage or the Popped handler, which call cascadeInitialize
 * and cascadeFinalize. These walk pages, content views and layout children, so each IInitializable
 * starts when it is shown and ends when it is replaced or popped. Also holds helpers for the
 * rating prompt, spoken times and the platform settings service.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages;
using BeldaLor.PlatformServices;
using BeldaLor.CustomUIComponents;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelneRix;
using PelneRix.Utils;
using PelneRix.Models;
using PelneRix.Buffer;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Newtonsoft.Json;
using Syncfusion.XForms.PdfViewer;
using Syncfusion.XForms.ImageEditor;
using BeldaLor.Pages.MainAppPage;
using PelneRix.Client;
using PelneRix.Database.SqLite;
using PelneRix.RemoteComponents.Process;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BeldaLor
{
    public partial class App : Application
    {
        /// <summary>
        /// Started in start without being awaited: the file is opened on a pool thread, and the
        /// first read of database waits for it.
        /// </summary>
        private static System.Threading.Tasks.Task<SqLiteDatabase> _database;
        private static PelneRix.RemoteComponents.WorkArea.WorkArea _employeeWorkArea;
        private static PelneRix.RemoteComponents.WorkArea.WorkArea _managerWorkArea;
        private static PelneRix.Database.Models.UserSettingsModel _userSettings;

        // What MainActivity has ready before it loads the App: the client, the services, the first page.
        private void start()
        {
            // The client must exist before any ContentPageBase is built, because that constructor
            // reads App.client.
            _apClient = new RPCClientWeb(DependencyService.Get<IHttpStackService>().getNewHandlerInstance);
            if (!string.IsNullOrEmpty(webDispatcherBaseUrl))
                _apClient.serverAddress = webDispatcherBaseUrl;
            _processMonitor = new PelneRix.RemoteComponents.Process.ProcessMonitorRemote(_apClient);
            _a11YService = DependencyService.Get<A11YTools.IA11yService>();
            // The platform gives the folder; the database is one file in it.
            _database = System.Threading.Tasks.Task.Run(async () => new SqLiteDatabase(System.IO.Path.Combine(await DependencyService.Get<ISaveFileService>().getInternalDatabasePath(), "BeldaLor.db3")));

            // First match wins: intro not yet seen, then no server URL, then a kiosk flag stored
            // as boolean true, else login. Equals with a boxed true matches only a stored bool,
            // not the string "true".
            if (!Preferences.Get(AppConstants.APP_INTRO_VISUALIZED, false))
                setMainPage(new Pages.Introduction.AppIntroduction());
            else if (string.IsNullOrEmpty(webDispatcherBaseUrl))
                setMainPage(new NavigationPage(new Pages.Configuration.ServerConfig()) { BarBackgroundColor = (Color)Resources["ServerConfigPageBackground"] });
            else if (Properties.TryGetValue(AppConstants.KIOSK_MODE_ACTIVED, out object kiosk) && Equals(kiosk, true))
                setMainPage(new Pages.Login.KioskMode(string.Empty));
            else
                setMainPage(new Pages.Login.UserLogin());
        }

        protected override void OnResume()
        {
            OnAppResume?.Invoke();
        }

        public static IRPCClientService client => _apClient;
        public static IProcessMonitorService processMonitor => _processMonitor;
        /// <summary>
        /// Blocks the caller until the open finishes; a failed open is rethrown here, wrapped by
        /// Task.Result.
        /// </summary>
        public static SqLiteDatabase database => _database.Result;
        public static IStatusBarService statusBarService => DependencyService.Get<IStatusBarService>();
        public static string shortAppName => DependencyService.Get<IAssemblyInfoService>().getAppName();
        public string copyrightInfo => DependencyService.Get<IAssemblyInfoService>().getAppAboutInfo().copyright;
        /// <summary>
        /// Empty when the key is absent; a stored value that is not a string yields null through
        /// the as cast.
        /// </summary>
        public static string webDispatcherBaseUrl => Current.Properties.TryGetValue(AppConstants.DISPATCHER_URL_PROP, out object url) ? url as string : string.Empty;
        public static long elapsedRealtime => DependencyService.Get<ISettingsService>().getElapsedRealtime();

        public static CultureInfo currentCultureInfo
        {
            // A null override, including one set on purpose, falls back to the current UI culture.
            get => _currentCultureInfo ?? CultureInfo.CurrentUICulture;
            set => _currentCultureInfo = value;
        }

        public static MainPage mainApplicationPage
        {
            get => _masterDetailPage;
            set => _masterDetailPage = value;
        }

        public static PelneRix.RemoteComponents.WorkArea.WorkArea employeeWorkArea => _employeeWorkArea;
        public static PelneRix.RemoteComponents.WorkArea.WorkArea managerWorkArea => _managerWorkArea;
        public static void setEmployeeWorkarea(PelneRix.RemoteComponents.WorkArea.WorkArea pWorkArea) => _employeeWorkArea = pWorkArea;
        public static void setManagerWorkarea(PelneRix.RemoteComponents.WorkArea.WorkArea pWorkArea) => _managerWorkArea = pWorkArea;
        /// <summary>
        /// Clears both the employee and the manager work area.
        /// </summary>
        public static void clearEmployeeWorkarea()
        {
            _employeeWorkArea = null;
            _managerWorkArea = null;
        }

        public static PelneRix.Database.Models.UserSettingsModel userSettings => _userSettings;
        public static void setUserSettings(PelneRix.Database.Models.UserSettingsModel pSettings) => _userSettings = pSettings;

        // The page in front: the old one is finalized once the new one is initialized.
        public static void setMainPage(Page pPage)
        {
            Page old = Current.MainPage;
            Current.MainPage = pPage;
            cascadeInitialize(pPage);
            // The tasks the old page's finalizers add go into a list made here, and nothing here
            // awaits them.
            if (old != null)
                cascadeFinalize(old, new List<System.Threading.Tasks.Task>());
        }

        public static NavigationPage getNavigationPage()
        {
            // Uses the flyout's Detail when it is a NavigationPage, otherwise the main page
            // itself. The result is null when neither holds, so pushPage then needs an explicit
            // pNavigation.
            return (Current.MainPage as FlyoutPage)?.Detail as NavigationPage ?? Current.MainPage as NavigationPage;
        }

        public static async void pushPage(Page pPage, INavigation pNavigation = null)
        {
            await (pNavigation ?? getNavigationPage().Navigation).PushAsync(pPage);
            // Runs after the push completes, when the page is on the stack and has its Parent.
            cascadeInitialize(pPage);
            // A page taken off the stack (back, PopAsync) is finalized: its timers and transactions end with it.
            if (pPage.Parent is NavigationPage lNavigation)
            {
                // Removing first keeps one handler per NavigationPage, however many pages are
                // pushed onto it.
                lNavigation.Popped -= finalizePopped;
                lNavigation.Popped += finalizePopped;
            }
        }

        private static void finalizePopped(object pSender, NavigationEventArgs pE) => cascadeFinalize(pE.Page, new List<System.Threading.Tasks.Task>());

        // Initializes an element and what it holds: pages, their content and layouts' children.
        public static bool cascadeInitialize(object pElement)
        {
            // IInitializable is tested first, so a page implementing it runs its own initialize,
            // which cascades into its own content, instead of the ContentPage branch. All stops at
            // the first false child, and elements that match no case count as success.
            switch (pElement)
            {
                case IInitializable initializable:
                    return initializable.initialize();
                case NavigationPage navigation:
                    return navigation.Pages.All(cascadeInitialize);
                case ContentPage page:
                    return cascadeInitialize(page.Content);
                case ContentView view:
                    return cascadeInitialize(view.Content);
                case Layout<View> layout:
                    return layout.Children.All(cascadeInitialize);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Mirrors cascadeInitialize but returns nothing, so every child is visited; finalizers may
        /// add tasks to pEndTasks.
        /// </summary>
        public static void cascadeFinalize(object pElement, List<System.Threading.Tasks.Task> pEndTasks)
        {
            switch (pElement)
            {
                case IInitializable initializable:
                    initializable.finalize(pEndTasks);
                    break;
                case NavigationPage navigation:
                    // Copies the stack first, so a change to Pages during finalization does not
                    // break the loop.
                    foreach (Page page in navigation.Pages.ToList())
                        cascadeFinalize(page, pEndTasks);
                    break;
                case ContentPage page:
                    cascadeFinalize(page.Content, pEndTasks);
                    break;
                case ContentView view:
                    cascadeFinalize(view.Content, pEndTasks);
                    break;
                case Layout<View> layout:
                    foreach (View child in layout.Children)
                        cascadeFinalize(child, pEndTasks);
                    break;
            }
        }

        public static void sessionExpired()
        {
            setMainPage(new Pages.Login.UserLogin());
        }

        public static async System.Threading.Tasks.Task showAppRatingDialog()
        {
            // With no stored date the prompt is shown; a stored date still in the future returns
            // at once.
            if (Current.Properties.TryGetValue(AppConstants.NEXT_DATE_REQUEST_APP_REVIEW, out object next) && DateTime.Now < (DateTime)next)
                return;
            RequestAppReviewOption option = await ScreenUtils.requestAppRating();
            // Asked again in a month when the user puts it off; never again once answered.
            Current.Properties[AppConstants.NEXT_DATE_REQUEST_APP_REVIEW] = option == RequestAppReviewOption.roAskLater ? DateTime.Now.AddDays(30) : DateTime.MaxValue;
            await Current.SavePropertiesAsync();
            if (option == RequestAppReviewOption.roReview)
                Plugin.StoreReview.CrossStoreReview.Current.OpenStoreListing(Device.RuntimePlatform == Device.iOS ? APP_ID_IOS : APP_ID_ANDROID);
        }

        public static bool GetMarcaPonto() => GetTemAcessoPortlet(AppConstants.MARCA_PONTO);
        public static bool GetTemAcessoDispositivo() => GetTemAcessoPortlet(AppConstants.TEM_ACESSO_DISPOSITIVO);

        // "-08:30" read aloud: the sign, then hours and minutes.
        public static string GetHoraMinutoForAccessibility(string pSign, string pHoraMinuto)
        {
            // With pSign "-" and "08:30", int.Parse drops the leading zero, giving "- 8 <Hours> 30
            // <AbbreviationMinutes>" in the current language. A third part is ignored. Without a
            // colon, or with null, the sign is simply joined to the input.
            string[] parts = (pHoraMinuto ?? "").Split(':');
            if (parts.Length < 2)
                return pSign + pHoraMinuto;
            // Trim drops the leading space when pSign is empty; a non-numeric part makes int.Parse
            // throw.
            return $"{pSign} {int.Parse(parts[0])} {LocalizationExtension.getDisplayString("Hours")} {int.Parse(parts[1])} {LocalizationExtension.getDisplayString("AbbreviationMinutes")}".Trim();
        }

        public static bool IsAutoDateTimeAndroid() => DependencyService.Get<ISettingsService>().IsAutoDateTime().Item2;
        public static bool IsAutoDateTime() => DependencyService.Get<ISettingsService>().IsAutoDateTime().Item1;

        public static System.Threading.Tasks.Task<bool> VerifyAccessLocation() => XamarinUtils.Permissions.PermissionUtil.hasLocationPermissionAsync();

        public static void AccessibilityFocus(VisualElement pElement) => _a11YService?.SetFocus(pElement);
        public static void OpenActionSettings() => DependencyService.Get<ISettingsService>().OpenActionSettings(OpenGPSPermission);
        public static void ForceOrientationUser() => DependencyService.Get<ISettingsService>().forceOrientationUser();
        public static void ForceOrientationPortrait() => DependencyService.Get<ISettingsService>().forceOrientationPortrait();

        private void btnOpenSideMenu_Tapped(object pSender, EventArgs pE)
        {
            // Ignored until mainApplicationPage has been set.
            if (mainApplicationPage != null)
                mainApplicationPage.IsPresented = true;
        }

        // The main search box stays hidden: no page searches through it.
        private void srcBoxMainSearch_textTyped(object pSender, TextChangedEventArgs pE)
        {
        }
    }
}
