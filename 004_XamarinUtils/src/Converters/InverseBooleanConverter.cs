/*
 * Negates a boolean in both directions, so Convert and ConvertBack share the same logic. A value
 * that is not already a bool is tried as text through Boolean.Parse. When both attempts fail,
 * their error messages are joined into one InvalidCastException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue is Boolean)
            {
                Boolean value = (Boolean)pValue;
                return !value;
            }

            var exceptionMessage = "Invalid boolean value for InverseBooleanConverter: ";
            bool result;

            try
            {
                // Reached only when pValue is not a boxed bool, so this unboxing throws, and its
                // message becomes the first part of the error text.
                result = (Boolean)pValue;
            }
            catch (Exception e)
            {
                exceptionMessage += e.Message + Environment.NewLine;

                try
                {
                    // Boolean.Parse ignores case and surrounding whitespace, so "False" gives
                    // false and the method returns true. Null or a value that is not a string
                    // throws here.
                    result = Boolean.Parse((string)pValue);
                }
                catch (Exception ee)
                {
                    exceptionMessage += ee.Message;
                    throw new InvalidCastException(exceptionMessage);
                }
            }
            return !result;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue is Boolean)
            {
                Boolean value = (Boolean)pValue;
                return !value;
            }

            var exceptionMessage = "Invalid boolean value for InverseBooleanConverter: ";
            bool result;

            try
            {
                // Same fallback as in Convert; a string such as "true" maps back to false.
                result = (Boolean)pValue;
            }
            catch (Exception e)
            {
                exceptionMessage += e.Message + Environment.NewLine;
                try
                {
                    result = Boolean.Parse((string)pValue);
                }
                catch (Exception ee)
                {
                    exceptionMessage += ee.Message;
                    throw new InvalidCastException(exceptionMessage);
                }
            }
            return !result;
        }
    }
}
