using Syncfusion.SfRating.XForms;
using BeldaLor.Pages.Report;
using System.Resources;
using BeldaLor.CustomUIComponents;
using BeldaLor.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Pages;

namespace BeldaLor.Pages.Report
{
    public partial class ReportList : ContentPageBase
    {

    }
}
