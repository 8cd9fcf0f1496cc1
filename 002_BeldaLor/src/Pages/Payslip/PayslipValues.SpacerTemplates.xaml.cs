/*
 * Holds two spacer templates on the PayslipValues page, each building a 15-unit-wide BoxView that
 * fills vertically.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        /// <summary>
        /// The factory lambda builds a new BoxView each time the template is used, so views are not
        /// shared.
        /// </summary>
        private readonly DataTemplate leadingSpacerTemplate = new DataTemplate(() => new BoxView
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 15d
        });

        /// <summary>
        /// Same settings as the leading template, but a separate instance.
        /// </summary>
        private readonly DataTemplate trailingSpacerTemplate = new DataTemplate(() => new BoxView
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 15d
        });
    }
}
