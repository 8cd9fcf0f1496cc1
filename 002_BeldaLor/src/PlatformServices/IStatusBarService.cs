/*
 * Declares calls for status-bar height, color and visibility, plus a safe-area padding returned as
 * a Xamarin.Forms Thickness.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor.PlatformServices
{
    public interface IStatusBarService
    {
        Int32 getHeight();
        void updateStatusBarColor();
        void setStatusBarColor(Color pColor);
        void hideStatusBar();
        void showStatusBar();

        Thickness getSafeAreaPadding();
    }
}
