/*
 * Declares device settings calls: elapsed real time, forced orientation modes, opening system
 * settings, auto date-time status as two flags, cookies, accessibility state and a push id.
 */
using System;

namespace BeldaLor.PlatformServices
{
    public interface ISettingsService
    {
        long getElapsedRealtime();
        void forceOrientationLandscape();
        void forceOrientationPortrait();
        void forceOrientationUser();
        void OpenActionSettings(Boolean OpenDetailSettings);
        (bool, bool) IsAutoDateTime();
        void ClearCookies();
        bool IsAccessibilityServiceIsOn();
        string GetPushID();
    }
}
