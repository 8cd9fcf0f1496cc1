/*
 * Reads and changes the status bar of the Activity stored in the static activity property. That
 * property must be set before any call, because every member uses it. hideStatusBar saves the
 * window flags and adds Fullscreen, and showStatusBar puts the saved flags back, so show is meant
 * to follow a hide.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using BeldaLor.PlatformServices;

using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class StatusBarDroid : IStatusBarService
    {
        // given when StatusBar is hidden, to restore after.
        private WindowManagerFlags _originalFlags;
        public static Activity activity { get; set; }
        public int getHeight()
        {
            // Stays -1 when the system has no status_bar_height dimension.
            var result = -1;
            var resourceId = activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = activity.Resources.GetDimensionPixelSize(resourceId);
            }
            return result;
        }

        public void updateStatusBarColor()
        {
            // SetStatusBarColor exists only from Lollipop (API 21) on, so older devices keep their
            // colour.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var secondaryColor = (Color)Xamarin.Forms.Application.Current.Resources["SecondaryColor"];
                // Forms colour parts run from 0 to 1 and are scaled to 0–255 with truncation, so
                // 0.5 becomes 127. The SecondaryColor resource must exist.
                activity.Window.SetStatusBarColor(Android.Graphics.Color.Argb((int)(secondaryColor.A * 255), (int)(secondaryColor.R * 255), (int)(secondaryColor.G * 255), (int)(secondaryColor.B * 255)));
            }
        }

        public void hideStatusBar()
        {
            var attrs = activity.Window.Attributes;
            _originalFlags = attrs.Flags;
            attrs.Flags |= WindowManagerFlags.Fullscreen;
            activity.Window.Attributes = attrs;
        }

        public void showStatusBar()
        {
            var attrs = activity.Window.Attributes;
            // Before any hide, _originalFlags is 0, so calling show first would clear every window
            // flag.
            attrs.Flags = _originalFlags;
            activity.Window.Attributes = attrs;
        }

        public void setStatusBarColor(Color pColor)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                activity.Window.SetStatusBarColor(Android.Graphics.Color.Argb((int)(pColor.A * 255), (int)(pColor.R * 255), (int)(pColor.G * 255), (int)(pColor.B * 255)));
            }
        }

        public Xamarin.Forms.Thickness getSafeAreaPadding()
        {
            // notificar sempre como padrão 0, exceto iOS
            return new Xamarin.Forms.Thickness(0);
        }
    }
}
