using BeldaLor.Helpers;
using BeldaLor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    public partial class ApproveTimesheetManualContratados : ContentPageBase
    {
    }
}
