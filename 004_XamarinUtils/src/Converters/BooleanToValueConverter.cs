using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    /// <summary>
    /// Written from its only callers (ApproveTimesheetManualBatidas.xaml's clock triggers:
    /// Binding HoraCompare, ConverterParameter='U', compared with True and False): a boolean stays
    /// as it is; any other value is true when its text is the parameter, ignoring case.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BooleanToValueConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue is bool value)
                return value;
            return pValue != null && string.Equals(System.Convert.ToString(pValue), System.Convert.ToString(pParameter), StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new NotImplementedException();
        }
    }
}
