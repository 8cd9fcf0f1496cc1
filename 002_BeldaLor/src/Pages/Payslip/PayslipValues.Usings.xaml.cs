using BeldaLor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip {
    public partial class PayslipValues : ContentPageBase {
    }
}
