/*
 * Gives pages loaded from the app package the base URL of the Android asset folder, with no
 * trailing slash.
 */
using Android.Runtime;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class BaseUrlDroid : IBaseUrlService
    {
        public string getBaseUrl()
        {
            return "file:///android_asset";
        }
    }
}
