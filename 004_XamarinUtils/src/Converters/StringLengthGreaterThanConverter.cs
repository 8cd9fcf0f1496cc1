/*
 * Two converters compare the length of the bound value's ToString text against a limit parsed from
 * the parameter. Null counts as length 0, and a missing or non-integer parameter gives a limit of
 * 0. For "abc" with parameter "5", StringLengthLessThanConverter gives true and
 * StringLengthGreaterThanConverter gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class StringLengthGreaterThanConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
						
			string strMaxLength = pParameter != null ? pParameter.ToString() : null;
			int maxLength;
			if (!Int32.TryParse(strMaxLength, out maxLength))
			{ 
				maxLength = 0;
			}
			
			// A negative limit makes every value count as longer, and with the default limit of 0,
			// any non-empty text gives true.
			if (maxLength >= 0) {
				return (pValue == null ? 0 : pValue.ToString().Length) > maxLength;
			} else {
				return true;
			}
			
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return "";
        }
    }

    [Preserve(AllMembers = true)]
    public class StringLengthLessThanConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
						
			string strMinLength = pParameter != null ? pParameter.ToString() : null;
			int minLength;
			if (!Int32.TryParse(strMinLength, out minLength))
			{ 
				minLength = 0;
			}
			
			// No length is below a limit of 0 or less, so the result is false.
			if (minLength > 0) {
				return (pValue == null ? 0 : pValue.ToString().Length) < minLength;
			} else {
				return false;
			}
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return "";
        }
    }
}
