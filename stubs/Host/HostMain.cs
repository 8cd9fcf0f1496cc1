// Stand-in for the Android head's MainActivity (003_BeldaLor/src/BeldaLor/Droid/MainActivity.cs) and
// the phone's launcher: it reports unobserved task errors as MainActivity does, registers the platform
// services, creates the App, points the client's licensed web services at --webservices, and runs the
// host's commands from the terminal (see HostSession).
//   dotnet run --project stubs/Host -- [--data DIR] [--location LAT,LON[,mock]] [--webservices URL]
using System;
using System.Globalization;
using System.Threading.Tasks;
using BeldaLor.Helpers;
using BeldaLor.PlatformServices;
using PelneRix.Client;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor.Host
{
    public static class HostMain
    {
        static bool hooked;

        public static HostSession Start(string pDataFolder = ".host-data", Location pLocation = null, string pWebServicesUrl = null)
        {
            DeviceStandIn.DataFolder = pDataFolder;
            DeviceStandIn.Location = pLocation;
            if (!hooked)
            {
                hooked = true;
                TaskScheduler.UnobservedTaskException += (s, e) => { e.SetObserved(); ScreenUtils.showException(e.Exception); };
            }
            DependencyService.Register<IAnalyticsService, AnalyticsHost>();
            DependencyService.Register<IAssemblyInfoService, AssemblyInfoHost>();
            DependencyService.Register<IBaseUrlService, BaseUrlHost>();
            DependencyService.Register<IHttpStackService, HttpStackHost>();
            DependencyService.Register<ISaveFileService, SaveFileHost>();
            DependencyService.Register<ISettingsService, SettingsHost>();
            DependencyService.Register<IShareService, ShareHost>();
            DependencyService.Register<IStatusBarService, StatusBarHost>();
            DependencyService.Register<IVerifyEntrysOfflineService, VerifyEntrysOfflineHost>();
            DependencyService.Register<IVirtualPunchNotificationCenter, VirtualPunchNotificationCenterHost>();
            DependencyService.Register<IWebViewCookiesService, WebViewCookiesHost>();
            return HostSession.Start(() =>
            {
                var lApp = new App();
                if (pWebServicesUrl != null && App.client is RPCClientWeb lClient) lClient.webServicesBaseUrl = pWebServicesUrl;
                App.statusBarService.updateStatusBarColor();
                return lApp;
            }, ScreenUtils.showException);
        }

        static async Task Main(string[] args)
        {
            string lData = ".host-data", lWebServices = null;
            Location lLocation = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
                switch (args[i])
                {
                    case "--data": lData = args[i + 1]; break;
                    case "--webservices": lWebServices = args[i + 1]; break;
                    case "--location":
                        string[] lParts = args[i + 1].Split(',');
                        lLocation = new Location(double.Parse(lParts[0], CultureInfo.InvariantCulture), double.Parse(lParts[1], CultureInfo.InvariantCulture)) { IsFromMockProvider = lParts.Length > 2 && lParts[2] == "mock" };
                        break;
                }
            HostSession lSession = Start(lData, lLocation, lWebServices);
            Console.WriteLine(lSession.Screen());
            while (!lSession.Ended)
            {
                if (!Console.IsInputRedirected) Console.Write("> ");
                string lLine = Console.ReadLine() ?? "quit";
                Console.WriteLine();
                Console.WriteLine(await lSession.Run(lLine));
            }
        }
    }
}
