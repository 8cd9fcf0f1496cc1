/*
 * Answers device-setting questions and performs window and settings-screen actions for shared
 * code. The members marked Obsolete reach the activity through Forms.Context and cast it to
 * Activity, so that context must be an Activity. The other members use the system clock, the
 * current-activity plugin or the push SDK.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views.Accessibility;
using Android.Webkit;
using Plugin.CurrentActivity;
using System;
using Xamarin.Forms;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class SettingsDroid : ISettingsService
    {
        public long getElapsedRealtime()
        {
            // Milliseconds since boot, sleep included; the count is not affected when the user
            // changes the wall clock.
            return SystemClock.ElapsedRealtime();
        }

        [Obsolete]
        public (bool valor, bool erro) IsAutoDateTime()
        {
            // Reads the global automatic-time setting and treats a missing value as 0 (off). The
            // second element of the result is always true.
            bool valor = Android.Provider.Settings.Global.GetInt(
                ((Activity)Forms.Context).ContentResolver,
                Settings.Global.AutoTime, 0) > 0;

            return  ((bool)valor, true);
        }

        [Obsolete]
        public void forceOrientationLandscape()
        {
            ((Activity)Forms.Context).RequestedOrientation = ScreenOrientation.Landscape;
        }

        [Obsolete]
        public void forceOrientationUser()
        {
            ((Activity)Forms.Context).RequestedOrientation = ScreenOrientation.User;
        }

        [Obsolete]
        public void forceOrientationPortrait()
        {
            ((Activity)Forms.Context).RequestedOrientation = ScreenOrientation.Portrait;
        }

        [Obsolete]
        public void OpenActionSettings(bool OpenDetailSettings)
        {
            Intent intent;
            // True opens this app's details screen through a package: URI; false opens the
            // location source settings in a new task.
            if (OpenDetailSettings)
                intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName));
            else
            {
                intent = new Intent(Settings.ActionLocationSourceSettings);
                intent.SetFlags(ActivityFlags.NewTask);
            }
            Forms.Context.StartActivity(intent);
        }

        [Obsolete]
        public void ClearCookies()
        {
            Android.Webkit.CookieManager.Instance.RemoveAllCookie();            
        }

        public bool IsAccessibilityServiceIsOn()
        {
            var manager = (AccessibilityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.AccessibilityService);
            // True only when accessibility is on and touch exploration is also on, as with a
            // screen reader.
            return manager.IsEnabled && manager.IsTouchExplorationEnabled;
        }

        public string GetPushID()
        {
            // Returns an empty string when the push SDK has no device state or no user id yet.
            return OneSignalSDK.Xamarin.OneSignal.Default.DeviceState?.userId ?? "";
        }
    }
}
