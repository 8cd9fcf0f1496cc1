/*
 * Turns an evaluation status into the localized caption for a Xamarin.Forms button binding, and
 * works in one direction only.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using System;
using System.Globalization;
using Xamarin.Forms.Internals;

namespace BeldaLor.Pages.QuestionsWizard.CustomConverters
{
    /// <summary>
    /// Keeps every member through linking, since the converter may only be reached from XAML
    /// bindings.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ButonTextConverter : Xamarin.Forms.IValueConverter
    {
        /// <summary>
        /// Only statusEval.seInProgress yields the "ContinueEvaluation" text; every other status shows
        /// "Start".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or any value that is not a statusEval skips this branch and shows "Start".
            if (value is statusEval)
            {
                return (value is statusEval && (statusEval)value == statusEval.seInProgress) ? LocalizationExtension.getDisplayString("ContinueEvaluation") : LocalizationExtension.getDisplayString("Start");
            }
            else
            {
                return LocalizationExtension.getDisplayString("Start");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that writes back through this converter will throw, so use it in OneWay
            // bindings.
            throw new NotImplementedException();
        }
    }
}
