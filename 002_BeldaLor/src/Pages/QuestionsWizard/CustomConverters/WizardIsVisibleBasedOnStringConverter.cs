using System;
using System.Globalization;
using Xamarin.Forms.Internals;

namespace BeldaLor.Pages.QuestionsWizard.CustomConverters
{
    /// <summary>
    /// Visible only when the bound text has something to show (the question types' group name and
    /// complementary info).
    /// </summary>
    [Preserve(AllMembers = true)]
    public class WizardIsVisibleBasedOnStringConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
