// Stand-in for Xamarin.Essentials Connectivity, MainThread, Geolocation, AppInfo and DeviceInfo
// on this machine: the network is DeviceStandIn.Online, the main thread is Xamarin.Forms' UI thread,
// the GPS fix is DeviceStandIn.Location, and the app and OS versions are read from what runs here.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Internet, ConstrainedInternet, None }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceStandIn.Online ? NetworkAccess.Internet : NetworkAccess.None;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void Changed() => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess));
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
    }

    public enum GeolocationAccuracy { Medium }

    // The host's fix is there at once, in any accuracy.
    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
        public double Latitude { get; }
        public double Longitude { get; }
        public bool IsFromMockProvider { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(DeviceStandIn.Location);
    }

    public class FeatureNotSupportedException : Exception { }
    public class FeatureNotEnabledException : Exception { }
    public class PermissionException : Exception { }

    public static class AppInfo
    {
        public static string VersionString
        {
            get
            {
                Version lVersion = (Application.Current?.GetType() ?? typeof(AppInfo)).Assembly.GetName().Version;
                return $"{lVersion.Major}.{lVersion.Minor}";
            }
        }

        /// <summary>
        /// Only prints; Essentials opens the app's page in the system settings.
        /// </summary>
        public static void ShowSettingsUI() => Console.WriteLine("[AppInfo] would open the app's settings screen");
    }

    public static class DeviceInfo
    {
        public static Version Version => Environment.OSVersion.Version;
    }
}
