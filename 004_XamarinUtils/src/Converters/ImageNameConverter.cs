/*
 * Binding converter that ignores the bound value and picks its result only from the runtime
 * platform.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace XamarinUtils.Converters
{
    public class ImageNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Android yields "Imagem", iOS yields an empty string, and any other platform yields
            // null.
            if (Device.RuntimePlatform == "Android")
            {
                return "Imagem";
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                return "";
            }

            return null;
        }

        /// <summary>
        /// The converter is one-way: converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
