/*
 * Turns raw image bytes or an embedded resource name into an image source. The bound value wins
 * over the parameter, and within each a non-empty byte array wins over a non-blank string. A
 * string found this way is treated as a resource name in defaultSharedAssembly, not as Base64.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class BytesToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Static and shared by all instances; only the resource-name path reads it.
        /// </summary>
        public static Assembly defaultSharedAssembly { get; set; }
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            byte[] imgData = null;
            string imgRes = null;

            if (pValue is byte[] && ((byte[])pValue).Length > 0)
            {
                imgData = (byte[])pValue;
            }
            else if (pValue is string && !string.IsNullOrWhiteSpace((string)pValue))
            {
                imgRes = (string)pValue;
            }
            else if (pParameter is byte[] && ((byte[])pParameter).Length > 0)
            {
                imgData = (byte[])pParameter;
            }
            else if (pParameter is string && !string.IsNullOrWhiteSpace((string)pParameter))
            {
                imgRes = (string)pParameter;
            }

            if (imgRes == null)
            {
                // Taken when no string was found. The factory wraps the chosen bytes in a new
                // MemoryStream on each call and returns null when neither the value nor the
                // parameter held bytes.
                return ImageSource.FromStream(() =>
                {
                    MemoryStream retorno = null;
                    if (imgData != null)
                    {
                        retorno = new MemoryStream(imgData);
                    }
                    return retorno;
                });
            }
            else
            {
                return ImageSource.FromResource(imgRes, defaultSharedAssembly);
            }
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new NotImplementedException();
        }
    }
}
