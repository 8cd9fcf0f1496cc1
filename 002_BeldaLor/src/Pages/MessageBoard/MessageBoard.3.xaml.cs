using PelneRix.Helpers;
using BeldaLor.Data;
using BeldaLor.Data.DataProviders;
using BeldaLor.Helpers;
using BeldaLor.Pages.MessageBoard.Helpers.Extensions;
using BeldaLor.Pages.MessageBoard.LunarCalendarHandler;
using BeldaLor.Services.Language;
using Rg.Plugins.Popup.Services;
using Syncfusion.Windows.Controls.Calendar;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using iOs = Xamarin.Forms.PlatformConfiguration.iOSSpecific;
namespace BeldaLor.Pages.MessageBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBoard : ContentPageBase
    {
    }
}
