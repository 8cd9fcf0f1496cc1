/*
 * Maps an enum value to its integer for binding, and maps an integer back to the target enum type.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Values that are not enums, null included, become 0. The unboxing cast below succeeds
            // only when the enum's underlying type is int.
            if (!(pValue is Enum))
            {
                return 0;
            }

            return (int)pValue;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Try to convert pValue (the integer) into an enum object of type targetType
            return Enum.ToObject(pTargetType, pValue is int ? pValue : 0);
        }
    }
}
