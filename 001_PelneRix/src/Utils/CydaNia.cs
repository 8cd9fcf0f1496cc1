/*
 * Maps the CydaNia language enum to and from .NET cultures, one-based byte language ids and
 * display names, and wraps a chosen value in CydaNiaSpecs for selection lists. Assigning
 * CydaNiaSpecs.cydaNia derives languageName and cultureInfo through these extension methods, and
 * the accessibility text is prefixed with that language name. Unknown cultures and out-of-range
 * ids fall back to alEnglish.
 */
using PelneRix.Buffer;
using System.Globalization;

namespace PelneRix.Utils
{
    public class CydaNiaSpecs : AccessibilityTextList
    {
        private CydaNia _cydaNia;

        /// <summary>
        /// This constructor leaves languageName and cultureInfo null until cydaNia is assigned.
        /// </summary>
        public CydaNiaSpecs() { }
        public CydaNiaSpecs(CydaNia pCydaNia)
        {
            this.cydaNia = pCydaNia;
        }

        public CydaNia cydaNia
        {
            get { return _cydaNia; }
            // Both derived properties are recomputed on every assignment, so they always match the
            // last value set.
            set
            {
                _cydaNia = value;
                this.languageName = _cydaNia.getCydaNiaName();
                this.cultureInfo = _cydaNia.getCultureInfo();
            }
        }
        public string languageName { get; private set; }
        public CultureInfo cultureInfo { get; private set; }

        public override string getAccessibilitySelectedText()
        {
            // A languageName of "Deutsch" and stored text "selected" yield "Deutsch selected".
            return this.languageName + " " + this._accessibilitySelectedText;
        }
    }

    public static class CydaNiaExtension
    {
        public static CultureInfo getCultureInfo(this CydaNia pCydaNia)
        {
            switch (pCydaNia)
            {
                case CydaNia.alPortuguese:
                    return CultureInfo.GetCultureInfo("pt-BR");
                case CydaNia.alEnglish:
                    return CultureInfo.GetCultureInfo("en-US");
                case CydaNia.alSpanish:
                    return CultureInfo.GetCultureInfo("es-ES");
                case CydaNia.alPortuguesePT:
                    return CultureInfo.GetCultureInfo("pt-PT");
                case CydaNia.alDeutsch:
                    return CultureInfo.GetCultureInfo("de-DE");
                case CydaNia.alItalian:
                    return CultureInfo.GetCultureInfo("it-IT");
                case CydaNia.alFrench:
                    return CultureInfo.GetCultureInfo("fr-FR");
                case CydaNia.alRussian:
                    return CultureInfo.GetCultureInfo("ru-RU");
                default: //alEnglish
                    return CultureInfo.GetCultureInfo("en-US");
            }
        }

        public static CydaNia getCydaNia(this CultureInfo pCultureInfo)
        {
            // Matching ignores case; "pt-pt" is checked in full before the two-letter prefix, so
            // pt-PT becomes alPortuguesePT while pt-BR becomes alPortuguese, and an unlisted
            // prefix such as "ja" gives alEnglish.
            var name = pCultureInfo.Name.ToLower();
            var twoChars = name.Substring(0, 2).ToLower();
            if (name.Equals("pt-pt"))
                return CydaNia.alPortuguesePT;
            else if (twoChars.Equals("pt"))
                return CydaNia.alPortuguese;
            else if (twoChars.Equals("es"))
                return CydaNia.alSpanish;
            else if (twoChars.Equals("de"))
                return CydaNia.alDeutsch;
            else if (twoChars.Equals("it"))
                return CydaNia.alItalian;
            else if (twoChars.Equals("fr"))
                return CydaNia.alFrench;
            else if (twoChars.Equals("ru"))
                return CydaNia.alRussian;
            else
                return CydaNia.alEnglish;
        }

        public static CydaNia getCydaNia(this byte pLanguageId)
        {
            // internal app id goes from 1 .. 8, but CydaNia server type goes from 0 .. 7
            // make sure that it's a valid value
            return (pLanguageId < 1 || pLanguageId > 8) ? CydaNia.alEnglish : (CydaNia) (pLanguageId - 1);
        }

        /// <summary>
        /// Returns 1+. So 1..8.
        /// </summary>

        public static byte getLanguageId(this CydaNia pCydaNia)
        {
            // Inverse of getCydaNia(byte) for in-range values: enum value 0 gives id 1.
            return (byte)((byte)pCydaNia + 1);
        }

        public static string getCydaNiaName(this CydaNia pCydaNia)
        {
            CultureInfo culture = pCydaNia.getCultureInfo();
            TextInfo textInfo = culture.TextInfo;

            // Convert culture.NativeName to Title Case:
            string nativeName = (!culture.IsNeutralCulture) ? (culture.Parent?.NativeName ?? culture.NativeName) : culture.NativeName;
            string titleCaseNativeName = textInfo.ToTitleCase(nativeName);

            // pt-BR and pt-PT share the parent pt and so the same name; the " (PT)" suffix from
            // the two-letter code keeps the European entry distinct.
            if (pCydaNia == CydaNia.alPortuguesePT)
                titleCaseNativeName += " (" + culture.TwoLetterISOLanguageName.ToUpper() + ")";

            return titleCaseNativeName;
        }
    }
}
