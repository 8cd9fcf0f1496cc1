// Stand-in for the Android head's platform services (003_BeldaLor/src/BeldaLor/Droid/PlatformServices/
// *Droid.cs), each doing on this machine what its Android class does on the phone: files go under the
// data folder (DeviceStandIn.DataFolder) where Android keeps the app's storage, HTTP goes through a real
// HttpClientHandler, and what would leave the app for another (share sheet, e-mail, settings screens,
// analytics, screen orientation) is printed. The head has no IA11yService; the app does without one.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BeldaLor.PlatformServices;
using PelneRix.RemoteComponents.VirtualClockInClockOut;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor.Host
{
    public class AnalyticsHost : IAnalyticsService
    {
        public void logEvent(string pEventId) => logEvent(pEventId, null);
        public void logEvent(string pEventId, string pParamName, string pValue) => logEvent(pEventId, new Dictionary<string, string> { { pParamName, pValue } });

        public void logEvent(string pEventId, IDictionary<string, string> pParameters)
        {
            pEventId = string.IsNullOrWhiteSpace(pEventId) ? "unknown" : Regex.Replace(pEventId, "[^a-zA-Z0-9_]+", "_");
            pEventId = pEventId.Substring(0, Math.Min(40, pEventId.Length));
            Console.WriteLine($"[Analytics] {pEventId}" + (pParameters == null ? "" : " " + string.Join(", ", pParameters.Select(p => $"{p.Key}={p.Value}"))));
        }
    }

    public class AssemblyInfoHost : IAssemblyInfoService
    {
        public string getAppFullVersionNumber() => typeof(App).Assembly.GetName().Version.ToString(3);
        public string getAppName() => GetType().Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;

        public AboutThisAppInfo getAppAboutInfo()
        {
            Assembly a = GetType().Assembly;
            return new AboutThisAppInfo
            {
                appName = a.GetCustomAttribute<AssemblyTitleAttribute>()?.Title,
                appSubtitle = a.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description,
                companyName = a.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company,
                copyright = a.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright,
                version = a.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version,
                sha = a.GetCustomAttribute<AssemblyTrademarkAttribute>()?.Trademark,
                buildInfo = a.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration,
            };
        }
    }

    // Android's is the root of the APK's assets; here the folder the host runs from.
    public class BaseUrlHost : IBaseUrlService
    {
        public string getBaseUrl() => new Uri(AppContext.BaseDirectory).AbsoluteUri.TrimEnd('/');
    }

    public class HttpStackHost : IHttpStackService
    {
        public HttpMessageHandler getNewHandlerInstance(Uri pBaseUri, CookieContainer pCookieContainer, WebProxy pProxy)
            => new CountingHandler(new HttpClientHandler
            {
                AllowAutoRedirect = true,
                AutomaticDecompression = DecompressionMethods.None,
                CookieContainer = pCookieContainer,
                UseCookies = true,
                Proxy = pProxy,
                UseProxy = true,
            });
    }

    public class SaveFileHost : ISaveFileService
    {
        static string Folder(string pStorageName)
        {
            string lDir = Path.Combine(Path.GetFullPath(DeviceStandIn.DataFolder), "files", pStorageName);
            Directory.CreateDirectory(lDir);
            return lDir;
        }

        public Task view(string pFullFilePath, string pContentType, string pTitle)
        {
            if (File.Exists(pFullFilePath)) Console.WriteLine($"[SaveFile] would open {pFullFilePath} ({pContentType}) \"{pTitle}\"");
            return Task.CompletedTask;
        }

        public async Task<string> save(string pStorageName, string pFilename, string pContentType, Stream pStream)
        {
            string lPath = Path.Combine(Folder(pStorageName), pFilename);
            using (var lFile = File.Open(lPath, FileMode.Create))
            {
                pStream.Position = 0;
                await pStream.CopyToAsync(lFile);
            }
            return lPath;
        }

        public Task<(Stream stream, string fullFilePath)> createTemporaryStream(string pStorageName, string pFileName)
        {
            string lPath = Path.Combine(Folder(pStorageName), pFileName);
            return Task.FromResult(((Stream)File.Open(lPath, FileMode.Create), lPath));
        }

        public Task<(bool valido, string fullFilePath)> isTemporaryFileValid(string pStorageName, string pFileName, DateTimeOffset pDateLimit)
        {
            string lPath = Path.Combine(Folder(pStorageName), pFileName);
            return Task.FromResult(File.Exists(lPath) ? (new DateTimeOffset(File.GetCreationTime(lPath)) > pDateLimit, lPath) : (false, (string)null));
        }

        public Task<(bool isSucess, Stream stream)> loadTemporaryFile(string pStorageName, string pFileName)
        {
            string lPath = Path.Combine(Folder(pStorageName), pFileName);
            return Task.FromResult(File.Exists(lPath) ? (true, (Stream)File.OpenRead(lPath)) : (false, null));
        }

        public Task<int> clearTemporaryFile(string pStorageName, string pFileName) => Task.FromResult(Delete(pStorageName, pFileName));

        public Task<int> clearAllTemporaryFiles(string pStorageName)
            => Task.FromResult(pStorageName == "*" ? SaveFileConsts.VALID_STORAGE_NAMES.Sum(s => Delete(s, "*")) : Delete(pStorageName, "*"));

        static int Delete(string pStorageName, string pPattern)
        {
            string[] lFiles = Directory.GetFiles(Folder(pStorageName), pPattern, SearchOption.TopDirectoryOnly);
            foreach (string f in lFiles) File.Delete(f);
            return lFiles.Length;
        }

        public Task<IReadOnlyCollection<(string filename, DateTime date)>> getAllTemporaryFiles(string pStorageName)
            => Task.FromResult<IReadOnlyCollection<(string, DateTime)>>(Directory.GetFiles(Folder(pStorageName)).Select(f => (Path.GetFileName(f), File.GetCreationTime(f))).ToList());

        // As on Android, the folder for the app's databases.
        public Task<string> getInternalDatabasePath()
        {
            string lPath = Path.GetFullPath(DeviceStandIn.DataFolder);
            Directory.CreateDirectory(lPath);
            return Task.FromResult(lPath);
        }

        public Task clearWebCache()
        {
            Console.WriteLine("[SaveFile] web storage cleared");
            return Task.CompletedTask;
        }
    }

    public class SettingsHost : ISettingsService
    {
        public long getElapsedRealtime() => Environment.TickCount64;
        public (bool, bool) IsAutoDateTime() => (true, true);
        public void forceOrientationLandscape() => Console.WriteLine("[Settings] orientation: landscape");
        public void forceOrientationPortrait() => Console.WriteLine("[Settings] orientation: portrait");
        public void forceOrientationUser() => Console.WriteLine("[Settings] orientation: the user's");
        public void OpenActionSettings(bool OpenDetailSettings) => Console.WriteLine(OpenDetailSettings ? "[Settings] would open the app's settings" : "[Settings] would open the location settings");
        public void ClearCookies() => (DependencyService.Get<IWebViewCookiesService>() as WebViewCookiesHost)?.Clear();
        public bool IsAccessibilityServiceIsOn() => false;

        // OneSignal's id for this phone (SettingsDroid reads it from the SDK): one per install, kept in the data folder.
        public string GetPushID()
        {
            string lFile = Path.Combine(DeviceStandIn.DataFolder, "push-id");
            if (!File.Exists(lFile))
            {
                Directory.CreateDirectory(DeviceStandIn.DataFolder);
                File.WriteAllText(lFile, Guid.NewGuid().ToString());
            }
            return File.ReadAllText(lFile);
        }
    }

    public class ShareHost : IShareService
    {
        public Task show(string pTitle, string pMessage, string pFilePath)
        {
            if (File.Exists(pFilePath)) Console.WriteLine($"[Share] \"{pTitle}\" {pMessage}: {pFilePath}");
            return Task.CompletedTask;
        }

        public Task openEmail(string pAddress, string pSenderName, string pRecipientName)
        {
            Console.WriteLine($"[Email] to {pAddress}: {ShareConsts.getEmailBodyHtml(pSenderName, pRecipientName)}");
            return Task.CompletedTask;
        }
    }

    public class StatusBarHost : IStatusBarService
    {
        public Color Color { get; private set; }
        public bool Hidden { get; private set; }
        /// <summary>
        /// This is fixed at 0 here, while a phone's status bar takes room at the top of its screen.
        /// </summary>
        public int getHeight() => 0;
        public void updateStatusBarColor() => Color = (Color)Xamarin.Forms.Application.Current.Resources["SecondaryColor"];
        public void setStatusBarColor(Color pColor) => Color = pColor;
        public void hideStatusBar() => Hidden = true;
        public void showStatusBar() => Hidden = false;
        public Thickness getSafeAreaPadding() => new Thickness(0);
    }

    // Android's WorkManager job every 30 minutes: sends the clock-ins kept offline while the app is alive.
    public class VerifyEntrysOfflineHost : IVerifyEntrysOfflineService
    {
        static readonly List<Timer> schedules = new List<Timer>();

        /// <summary>
        /// Each call adds one more timer, and none is ever stopped. All of them end with the
        /// process, while WorkManager's periodic work outlives the app. The first send comes only
        /// 30 minutes after the call.
        /// </summary>
        public void DoSchedule()
        {
            lock (schedules)
                schedules.Add(new Timer(_ =>
                {
                    if (Xamarin.Forms.Application.Current == null) return;
                    try { _ = new OfflineClockInOutHandler(App.client, App.database).sendEntrys(true, false).Result; }
                    catch { }
                }, null, TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(30)));
        }
    }

    public class VirtualPunchNotificationCenterHost : IVirtualPunchNotificationCenter
    {
        public IVirtualPunchInOut VirtualPunchInPunchOutPageWithoutMap { get; set; }
    }

    // The web view's cookie jar.
    public class WebViewCookiesHost : IWebViewCookiesService
    {
        CookieContainer jar = new CookieContainer();

        internal void Clear() => jar = new CookieContainer();
        internal CookieContainer Jar => jar;
        // Android's cookie manager takes a host name as well as a URL.
        static Uri UriOf(string pUrl) => Uri.TryCreate(pUrl, UriKind.Absolute, out Uri u) ? u : new Uri("http://" + pUrl);
        public void Dispose() { }
        public void setCookiesPolicy(object pWebView) { }
        public void setCookieValue(string pUrl, string pKey, string pValue) => jar.SetCookies(UriOf(pUrl), $"{pKey}={pValue}");
        public CookieCollection getCookies(string pUrl) => jar.GetCookies(UriOf(pUrl));
        public Task<CookieCollection> getCookiesAsync(string pUrl) => Task.FromResult(getCookies(pUrl));
        public Cookie getCookieValue(string pUrl, string pKey) => getCookies(pUrl)[pKey] ?? new Cookie();
        public Task<Cookie> getCookieValueAsync(string pUrl, string pKey) => Task.FromResult(getCookieValue(pUrl, pKey));
        public Task<Cookie> removeCookieAsync(string pUri, string pKey) => Task.FromResult(removeCookie(pUri, pKey));

        // Android clears a cookie by writing an empty value.
        public Cookie removeCookie(string pUri, string pKey)
        {
            Cookie lCookie = getCookies(pUri)[pKey];
            if (lCookie == null) return new Cookie();
            setCookieValue(pUri, pKey, string.Empty);
            return lCookie;
        }

        public void removeAllCookies(string pUri)
        {
            foreach (Cookie c in getCookies(pUri)) setCookieValue(pUri, c.Name, string.Empty);
        }
    }
}
