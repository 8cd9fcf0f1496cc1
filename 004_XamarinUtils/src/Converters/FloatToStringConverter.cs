/*
 * Formats a boxed double as culture-aware number text and parses text back into a double.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class FloatToStringConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            // Only a boxed double matches here; a float boxes as Single and falls through to the
            // ToString fallback.
            if (pValue is Double)
            {
                double dbl = (double)pValue;
                string format = pParameter != null ? pParameter.ToString() : null;

                int digito;
                // An integer parameter is a decimal count: "2" becomes "N2", so 1234.5 shows as
                // "1,234.50" in an English culture. Any other parameter is used as the format
                // string; with no parameter, "N" applies.
                if (int.TryParse(format, out digito))
                {
                    format = string.Format("N{0}", digito);
                }
                return dbl.ToString(format ?? "N", pCulture);
            }

            return pValue != null ? pValue.ToString() : "";//default
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue == null || (pValue is string && string.IsNullOrWhiteSpace((string)pValue)))
                return null;
            return System.Convert.ToDouble(pValue, pCulture);
        }
    }
}
