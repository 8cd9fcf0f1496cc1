/*
 * Maps a boxed int to a boolean that is true only for positive numbers, and maps a boolean back to
 * 1 or 0.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class IntToBooleanConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            int intValue;
            // Only a boxed int is accepted; long, string or null give false, and so do 0 and
            // negative numbers.
            if (pValue is int)
            {
                intValue = (int)pValue;
            }
            else
            {
                return false;
            }

            return intValue > 0;

        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            bool isChecked;
            if (pValue is bool)
            {
                isChecked = (bool)pValue;
            }
            else
            {
                // Anything that is not a bool maps back to 0, and so does false.
                return 0;
            }
            if (!isChecked)
            {
                return 0;
            }

            return 1;
        }
    }
}
