/*
 * Chooses a date picker template from the page's resources. The choice is month-first or
 * day-first, taken from the current culture's short date pattern, with a selected variant of each
 * when selected is set.
 */
using System.Globalization;
using Xamarin.Forms;

namespace BeldaLor.Pages.Payslip
{
    public class DatePickerTemplateSelector : DataTemplateSelector
    {
        public PayslipValues page { get; set; }
        public bool selected { get; set; }

        protected override DataTemplate OnSelectTemplate(object pItem, BindableObject pContainer)
        {
            // A pattern such as "M/d/yyyy" starts with m in any case and gives "monthFirst", while
            // "dd.MM.yyyy" gives "dayFirst".
            string template = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.StartsWith("m", System.StringComparison.OrdinalIgnoreCase) ? selected ? "monthFirstSelected" : "monthFirst" : selected ? "dayFirstSelected" : "dayFirst";

            return (DataTemplate)page.Resources[template];
        }
    }
}
