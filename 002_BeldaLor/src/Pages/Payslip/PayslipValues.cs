namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : BeldaLor.Pages.ContentPageBase
    {
    }
}
