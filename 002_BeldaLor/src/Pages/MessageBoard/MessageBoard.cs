using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MessageBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBoard : ContentPageBase
    {
    }
}
