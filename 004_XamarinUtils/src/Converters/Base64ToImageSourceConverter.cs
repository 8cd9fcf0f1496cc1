/*
 * Turns a bound string into an image source. A non-blank bound value is read as Base64 image
 * bytes; otherwise a non-blank converter parameter is read as an embedded resource name in
 * defaultSharedAssembly.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using System.Reflection;
using System.IO;

namespace XamarinUtils.Converters
{
    public class Base64ToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Static, so every instance shares it. It is separate from the property of the same name
        /// on BytesToImageSourceConverter, so each must be set on its own before resource names are
        /// converted.
        /// </summary>
        public static Assembly defaultSharedAssembly { get; set; }
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            string imgRes = null;
            bool imgRes_FromAssembly = false;

            if (pValue is string && !string.IsNullOrWhiteSpace((string)pValue))
            {
                imgRes = (string)pValue;
            }
            else if (pParameter is string && !string.IsNullOrWhiteSpace((string)pParameter))
            {
                imgRes = (string)pParameter;
                imgRes_FromAssembly = true;
            }

            if (imgRes_FromAssembly)
            {
                return ImageSource.FromResource(imgRes, defaultSharedAssembly);
            }
            else
            {
                // Decoding happens inside the stream factory, so a new MemoryStream is built each
                // time the image source opens the stream.
                return ImageSource.FromStream(() => {
                    return new MemoryStream(System.Convert.FromBase64String(imgRes));
                });
            }
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new NotImplementedException();
        }
    }
}
