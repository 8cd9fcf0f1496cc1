/*
 * Shows an enum value as text by passing its member name and the binding culture to
 * Translation.getValueFromResource. Anything that is not an enum passes through unchanged, and so
 * does every value on the way back.
 */
using PelneRix.Utils;
using System;
using System.Globalization;
using Xamarin.Forms.Internals;
using Xamarin.Forms;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            var value = pValue as Enum;
            if (value == null)
            {
                return pValue;
            }

            return Translation.getValueFromResource(value.ToString(), pCulture);
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return pValue;
        }
    }

}
