/*
 * Static app helpers for location, per-module access flags, accessibility status and
 * text-to-speech. GetUserLocation stores its fix in the shared UserPosition and writes real
 * coordinates to Application.Current.Properties, the dictionary that GetTemAcessoPortlet reads
 * access flags from.
 */
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.PlatformServices;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor
{
    public partial class App : Application
    {
        public static async System.Threading.Tasks.Task<bool> GetUserLocation()
        {
            try
            {
                // UserPosition is assigned before any check, so a mock fix stays in it even though
                // false is returned.
                UserPosition = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));

                if (UserPosition == null)
                    return false;
                else
                {
                    // Mock fixes are rejected with a localized message, leaving the saved last
                    // coordinates unchanged.
                    if (UserPosition.IsFromMockProvider)
                    {
                        ScreenUtils.showException(LocalizationExtension.getDisplayString("MockLocationNotAllowed"));
                        return false;
                    }
                    else
                    {
                        Application.Current.Properties["LastLatitude"] = UserPosition.Latitude;
                        Application.Current.Properties["LastLongitude"] = UserPosition.Longitude;

                        return true;
                    }
                }
            }
            catch
            {
                // Any exception, such as denied permission or unsupported hardware, becomes false.
                return false;
            }
        }

        public static bool GetTemAcessoPortlet(string portlet)
        {
            //user has access to that module
            System.Collections.Generic.IDictionary<string, object> prop = Application.Current.Properties;
            bool acesso = false;
            // A missing key means no access. A present value is parsed from its text, so only
            // "true" or "false" in any case succeed, and other text throws FormatException.
            if (prop.TryGetValue(portlet, out object temAcesso))
            {
                acesso = Boolean.Parse(temAcesso.ToString());
            }
            return acesso;
        }

        public static event AppOnResume OnAppResume;
        public static bool IsAccessibilityServiceIsOn() {
            return DependencyService.Get<ISettingsService>().IsAccessibilityServiceIsOn();
        }

        public static void SpeechText(string pText, float pVolume = 1.0f, float pPitch = 1.0f)
        {
            try
            {
                // The task is discarded, so the call returns before speech ends, and errors raised
                // after its first await escape this catch.
                _ = TextToSpeech.SpeakAsync(pText, new SpeechOptions
                {
                    Volume = pVolume,
                    Pitch = pPitch
                });
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex.Message);
            }
        }
    }
}
