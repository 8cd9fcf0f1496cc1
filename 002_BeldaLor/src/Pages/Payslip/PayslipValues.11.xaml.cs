using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipValues : ContentPageBase
    {
    }
}
