using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.DesignMobile;
using PelneRix.StandardMobile;
using PelneRix.StandardMobileLocalized;
using BeldaLor.Mobile;
using BeldaLor.Mobile.Business;
using BeldaLor.Mobile.ControlMobile;
using BeldaLor.Mobile.DesignMobile;

namespace BeldaLor.Pages.MessageBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBoard : ContentPageBase
    {
    }
}
