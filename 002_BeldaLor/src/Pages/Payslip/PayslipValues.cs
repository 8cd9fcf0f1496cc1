namespace BeldaLor.Pages.Payslip
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PayslipValues : BeldaLor.Pages.ContentPageBase
    {
    }
}
