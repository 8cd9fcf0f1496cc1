/*
 * Code-behind for a popup content view whose constructor only builds the layout declared in its
 * XAML through InitializeComponent.
 */
using Rg.Plugins.Popup.Contracts;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSelectorPopUp : ContentView
    {
        public LanguageSelectorPopUp()
        {
            InitializeComponent();
        }
    }
}
