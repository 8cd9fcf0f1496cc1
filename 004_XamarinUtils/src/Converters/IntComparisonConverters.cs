/*
 * Two converters compare a bound value, converted with Convert.ToInt32, against an integer
 * threshold taken from the parameter, and return the boolean result. A missing or non-integer
 * parameter makes the threshold 0. For value 5 and parameter "3", IntGreaterThanConverter gives
 * true and IntLessThanConverter gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class IntGreaterThanConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            string compareValueStr = pParameter != null ? pParameter.ToString() : null;
            int compareValue;
            if (!Int32.TryParse(compareValueStr, out compareValue))
            {
                compareValue = 0;
            }

			// Convert.ToInt32 treats null as 0, parses strings and rounds doubles to the nearest
			// integer.
			return System.Convert.ToInt32(pValue) > compareValue;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return "";
        }
    }

    [Preserve(AllMembers = true)]
    public class IntLessThanConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            string compareValueStr = pParameter != null ? pParameter.ToString() : null;
            int compareValue;
            if (!Int32.TryParse(compareValueStr, out compareValue))
            {
                compareValue = 0;
            }

			return System.Convert.ToInt32(pValue) < compareValue;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return "";
        }
    }
}
