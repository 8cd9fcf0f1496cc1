namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
    }
}
