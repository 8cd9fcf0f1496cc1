/*
 * Code-behind for a compiled-XAML view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Loading
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingMask : ContentView
    {
        public LoadingMask()
        {
            InitializeComponent();
        }
	}
}
