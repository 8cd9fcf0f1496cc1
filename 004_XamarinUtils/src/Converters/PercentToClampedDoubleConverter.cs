/*
 * Divides a numeric bound value by 100 and multiplies by 100 on the way back, so 50 becomes 0.5
 * and 0.25 becomes 25. The result has no range limit, so 150 gives 1.5. Values that
 * RPCBuffer.objIsNumber rejects pass through unchanged.
 */
using PelneRix.Buffer;
using System;
using Xamarin.Forms.Internals;
using Xamarin.Forms;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class PercentToClampedDoubleConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            double d;
            if (!RPCBuffer.objIsNumber(pValue, out d))
            {
                return pValue;
            }

            return d / 100.0;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            double d;
            if (!RPCBuffer.objIsNumber(pValue, out d))
            {
                return pValue;
            }

            return d * 100;
        }
    }
}
