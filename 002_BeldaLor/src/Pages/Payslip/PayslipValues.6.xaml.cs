using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfChart.XForms;



namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
    }
}
