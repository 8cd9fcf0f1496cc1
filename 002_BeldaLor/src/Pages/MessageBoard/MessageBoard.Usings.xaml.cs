using BeldaLor.Helpers;
using Rg.Plugins.Popup.Services;
using Syncfusion.Windows.Controls.Calendar;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using iOs = Xamarin.Forms.PlatformConfiguration.iOSSpecific;
namespace BeldaLor.Pages.MessageBoard
{
    public partial class MessageBoard : ContentPageBase
    {
    }
}
