using System;
using System.Globalization;
using Xamarin.Forms.Internals;

namespace BeldaLor.Pages.QuestionsWizard.CustomConverters
{
    /// <summary>
    /// True when the bound value is neither null nor empty text; any other value counts as set.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NotEmptyOrNullConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && !string.IsNullOrEmpty(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
