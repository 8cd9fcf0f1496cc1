using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ObvobexWrapper;
using Syncfusion.SfChart.XForms;

using ObvobexApplicationObjects;
using ResxLocalizer;


namespace BeldaLor.Pages.Payslip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipValues : ContentPageBase
    {
    }
}
