/*
 * Sends analytics events to Firebase on Android. The two shorter overloads build their parameters
 * and pass them to the dictionary overload. That overload cleans the event name, copies each pair
 * into a Bundle as a string, and logs it through the instance tied to the current app context.
 */
using Android.OS;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Firebase.Analytics;
using Plugin.CurrentActivity;
using Android.Runtime;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class AnalyticsDroid : IAnalyticsService
    {
        public void logEvent(string pEventId)
        {
            // A null dictionary reaches the branch below that logs without a Bundle.
            logEvent(pEventId, null);
        }

        public void logEvent(string pEventId, string pParamName, string pValue)
        {
            // A null pParamName makes the dictionary initializer throw before anything is logged.
            this.logEvent(pEventId, new Dictionary<string, string>
            {
                { pParamName, pValue }
            });
        }

        public void logEvent(string pEventId, IDictionary<string, string> pParameters)
        {
            pEventId = fixEventId(pEventId);
                FirebaseAnalytics analytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext);

            if (pParameters == null)
            {
                analytics.LogEvent(pEventId, null);
                    return;
                }
            
            // An empty dictionary still logs, with an empty Bundle.
            var bundle = new Bundle();

            foreach (var item in pParameters)
            {
                bundle.PutString(item.Key, item.Value);
            }

                analytics.LogEvent(pEventId, bundle);
        }

        private string fixEventId(string pEventId)
        {
            if (string.IsNullOrWhiteSpace(pEventId))
                return "unknown";

            // Each run of other characters becomes a single underscore, so "Open Screen/Home"
            // becomes "Open_Screen_Home".
            pEventId = Regex.Replace(pEventId, "[^a-zA-Z0-9_]+", "_", RegexOptions.Compiled);
            // Keeps at most the first 40 characters; shorter names pass through unchanged.
            return pEventId.Substring(0, System.Math.Min(40,  pEventId.Length));
        }
    }
}
