// Stand-in for Xamarin.Essentials Preferences and SecureStorage: key/value pairs kept in
// preferences.json and secure-storage.json under DeviceStandIn.DataFolder.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string File = "preferences.json";

        public static bool Get(string key, bool defaultValue) =>
            DeviceStandIn.Load(File).TryGetValue(key, out string lValue) ? bool.Parse(lValue) : defaultValue;

        public static void Set(string key, bool value)
        {
            var lValues = DeviceStandIn.Load(File);
            lValues[key] = value.ToString();
            DeviceStandIn.Save(File, lValues);
        }
    }

    /// <summary>
    /// Values are written as plain text to a JSON file in this stub, unlike Xamarin.Essentials,
    /// which keeps them in the platform's secure store.
    /// </summary>
    public static class SecureStorage
    {
        const string File = "secure-storage.json";

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(DeviceStandIn.Load(File).TryGetValue(key, out string lValue) ? lValue : null);

        public static Task SetAsync(string key, string value)
        {
            var lValues = DeviceStandIn.Load(File);
            lValues[key] = value;
            DeviceStandIn.Save(File, lValues);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var lValues = DeviceStandIn.Load(File);
            bool lRemoved = lValues.Remove(key);
            if (lRemoved)
                DeviceStandIn.Save(File, lValues);
            return lRemoved;
        }
    }
}
