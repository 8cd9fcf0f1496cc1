/*
 * Looks up localized strings in the TextTranslationResources resource set by key and culture, with
 * overloads that default to the current culture or format the result with arguments. The
 * ResourceManager is created lazily on first lookup. A blank key gives an empty string, and a
 * missing key gives the key between four asterisks, so "Save" becomes "****Save****".
 */
using PelneRix.Resources;
using System;
using System.Globalization;
using System.Resources;
using System.Text;

namespace PelneRix.Utils
{
    public static class Translation
    {
        // Provider descriptions follow the logged-in user's language, or mobileLanguage when this is off.
        public static bool useCydaNia { get; set; } = true;
        public static CydaNia mobileLanguage { get; set; }

        private static readonly String RESOURCE_ID = typeof(TextTranslationResources).FullName;
        private static readonly Lazy<ResourceManager> RESOURCE_MANAGER = new Lazy<ResourceManager>(() => new ResourceManager(RESOURCE_ID, typeof(TextTranslationResources).Assembly));

        public static string getValueFromResource(String pStringId, CultureInfo pCultureInfo)
        {
            if (String.IsNullOrWhiteSpace(pStringId))
                return "";
            var value = RESOURCE_MANAGER.Value.GetString(pStringId, pCultureInfo);
            return value ?? ("****" + pStringId + "****");
        }

        public static string getValueFromResource(this String pStringId)
        {
            return getValueFromResource(pStringId, CultureInfo.CurrentCulture);
        }

        public static String getValueFromResource(string pStringId, CultureInfo pCultureInfo, params object[] pArgs)
        {
            // The fallback marker is formatted as well, so a missing key with arguments still
            // returns text rather than null.
            return String.Format(getValueFromResource(pStringId, pCultureInfo), pArgs);
        }

        public static string getValueFromResource(string pStringId, params object[] pArgs)
        {
            return getValueFromResource(pStringId, CultureInfo.CurrentCulture, pArgs);
        }


    }
}
