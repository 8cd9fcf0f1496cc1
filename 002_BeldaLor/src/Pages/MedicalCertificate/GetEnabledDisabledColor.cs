/*
 * Picks a color for a bound value from application resources: an int above zero gets the title
 * color, while zero or less gets the disabled color.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaLor.Pages.MedicalCertificate
{
    public class GetEnabledDisabledColor : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue is int)
            {
                var value = (int)pValue;
                return value > 0 ? (Color)Application.Current.Resources["TitleTextColor"] : (Color)Application.Current.Resources["DisabledColor"];
            }
            // Any value that is not an int, including null, falls back to the title color.
            return (Color)Application.Current.Resources["TitleTextColor"];
        }
        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return new object();
        }
    }
}
