// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init and what it gives Xamarin.Forms on the phone:
// Device.PlatformServices (the main thread, timers, named font sizes, runtime platform "Android"),
// Device.Info (a phone's screen), a Ticker under which animations end at once (as with the phone's
// animations turned off), the system resources (ISystemResourcesProvider), Application.Properties
// kept in the file PropertyStore.forms of the data folder (IDeserializer), as Android keeps them, and
// the system dialogs: the alerts, action sheets and prompts that pages send as Xamarin.Forms' messages
// (Page.AlertSignalName, ActionSheetSignalName, PromptSignalName) wait in Dialogs, newest last.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BeldaLor.Host
{
    public static class FormsPlatform
    {
        public static UiThread Ui { get; private set; }
        public static readonly List<object> Dialogs = new List<object>();

        // Each app process gets a main thread of its own: an earlier one's delayed work stops with it.
        public static void Init()
        {
            bool lFirst = Ui == null;
            Ui?.Stop();
            Ui = new UiThread();
            Device.PlatformServices = new PlatformServices(Ui);
            if (!lFirst) return;
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs, Page.PromptSignalName, (p, a) => Dialogs.Add(a));
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        public PlatformServices(UiThread pUi) => ui = pUi;

        public bool IsInvokeRequired => !ui.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        // Work that an earlier app process started (a toast's delayed close on a pool thread) stays with it.
        bool Foreign => UiThread.Owner.Value != null && UiThread.Owner.Value != ui;
        public void BeginInvokeOnMainThread(Action action) { if (!Foreign) ui.Post(_ => action(), null); }
        public void StartTimer(TimeSpan interval, Func<bool> callback) { if (!Foreign) ui.StartTimer(interval, callback); }
        public Ticker CreateTicker() => new InstantTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the host");
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await new HttpClient().GetStreamAsync(uri, cancellationToken);
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[Device] would open {uri}");
        public void QuitApplication() => Console.WriteLine("[Device] the app quits");

        // Android's sizes in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
            NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Subtitle => 16, NamedSize.Title => 24, _ => 14,
        };
    }

    class PhoneInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class InstantTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class PropertyStore : IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        static string FilePath => Path.Combine(DeviceStandIn.DataFolder, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (serializer)
            {
                if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(null);
                using var lStream = File.OpenRead(FilePath);
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(lStream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (serializer)
            {
                Directory.CreateDirectory(DeviceStandIn.DataFolder);
                using var lStream = File.Create(FilePath);
                serializer.WriteObject(lStream, new Dictionary<string, object>(properties));
            }
            return Task.CompletedTask;
        }
    }
}
