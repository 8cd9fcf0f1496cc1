/*
 * Language entry for lists that keeps a raw language id, a sort order, and the CydaNia value and
 * name derived from that id.
 */
using PelneRix.Utils;

namespace PelneRix.RemoteComponents.ApProvider
{
    public class LanguageItem
    {
        public byte languageId { get; set; }

        public string languageString { get; set; }

        public int order { get; set; }

        public CydaNia lang { get; set; }

        /// <summary>
        /// lang and languageString are computed only here, so setting languageId later leaves them
        /// unchanged.
        /// </summary>
        public LanguageItem(byte pLangId, int pOrder)
        {
            languageId = pLangId;
            order = pOrder;
            lang = pLangId.getCydaNia();
            languageString = lang.getCydaNiaName();
        }
    }
}
