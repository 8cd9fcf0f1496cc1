/*
 * Looks up translated text by string id for the app's current culture. Code calls it through a
 * string extension method, and XAML calls it through a markup extension whose content property is
 * the id. The markup path can also pass the translated text through a converter, with the app
 * culture, before returning it.
 */
using System;
using System.Globalization;
using PelneRix.Utils;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;

namespace BeldaLor.Helpers
{
    public static class LocalizationStringExtension
    {
        /// <summary>
        /// Lets code write an id followed by .getDisplayString() and get the same lookup the markup
        /// extension uses.
        /// </summary>
        public static string getDisplayString(this string pStringId) => LocalizationExtension.getDisplayString(pStringId);
    }

    [ContentProperty(nameof(text))]
    [AcceptEmptyServiceProvider]
    public class LocalizationExtension: IMarkupExtension
    {
        public string text { set; get; }

        //------------------------------
        public static string getDisplayString(string pStringId)
        {
            return PelneRix.Utils.Translation.getValueFromResource(pStringId, App.currentCultureInfo);
        }

        //------------------------------
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        //------------------------------
        public static System.Globalization.CultureInfo getDeviceCultureInfo()
        {
            // Returns the device's culture from the Multilingual plugin, which need not match
            // App.currentCultureInfo.
            return CrossMultilingual.Current.DeviceCultureInfo;
        }

        //------------------------------
        public object ProvideValue(IServiceProvider pServiceProvider)
        {
            string xRes = PelneRix.Utils.Translation.getValueFromResource(text, App.currentCultureInfo);

            //-----------
            if (Converter != null)
            {
                // The converter receives the already translated text, and its result is turned
                // back into a string.
                xRes = Converter.Convert(xRes, typeof(string), ConverterParameter, App.currentCultureInfo).ToString();
            }

            //-----------
            return xRes;
        }
    }
}
