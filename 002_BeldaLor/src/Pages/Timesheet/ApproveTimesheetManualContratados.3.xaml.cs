using BeldaLor.Classes;
using BeldaLor.Helpers;
using BeldaLor.Models;
using BeldaLor.ViewModels.Timesheet;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManualContratados : ContentPageBase
    {
    }
}
