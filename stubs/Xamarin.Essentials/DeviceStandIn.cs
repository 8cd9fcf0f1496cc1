// Stand-in for the phone behind Xamarin.Essentials: what the host sets for the device.
// Hooks the host sets:
//   DataFolder  folder for Preferences, SecureStorage and picked files (default ".host-data")
//   Location    the GPS fix that Geolocation returns (null = no fix; IsFromMockProvider = a mock app's fix)
//   Online      whether the phone has a network (Connectivity tells the app when it changes)
//   NextFile    the file that the next camera shot, photo pick, file pick or QR scan returns;
//               TakeNextFile() hands it over once and clears it (null = the user cancelled)
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class DeviceStandIn
    {
        public static string DataFolder { get; set; } = ".host-data";
        public static Location Location { get; set; }
        public static string NextFile { get; set; }
        private static bool online = true;

        public static bool Online
        {
            get => online;
            set { online = value; Connectivity.Changed(); }
        }

        public static string TakeNextFile()
        {
            string lFile = NextFile;
            NextFile = null;
            return lFile;
        }

        internal static Dictionary<string, string> Load(string pFile)
        {
            string lPath = Path.Combine(DataFolder, pFile);
            return File.Exists(lPath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(lPath)) : new Dictionary<string, string>();
        }

        internal static void Save(string pFile, Dictionary<string, string> pValues)
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, pFile), JsonConvert.SerializeObject(pValues, Formatting.Indented));
        }
    }
}
