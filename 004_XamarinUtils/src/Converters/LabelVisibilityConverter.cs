/*
 * Binding converter that shows or hides a label's text: the converter parameter must be a Label,
 * and that label's own Text is returned only when the bound value is true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace XamarinUtils.Converters
{
    public class LabelVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Label pLabel)
            {
                // Anything but a boxed true, including null or a non-Boolean value, yields an
                // empty string.
                if (value is Boolean && (bool)value)
                {
                    return pLabel.Text;
                }
                else
                {
                    return string.Empty;
                }
            }

            // A missing or non-Label parameter also yields empty text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
