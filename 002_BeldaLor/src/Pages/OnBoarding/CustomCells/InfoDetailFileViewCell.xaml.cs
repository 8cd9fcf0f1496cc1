/*
 * Code-behind for a list cell whose layout comes from compiled XAML, loaded by the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoDetailFileViewCell : ViewCell
    {
        public InfoDetailFileViewCell()
        {
            InitializeComponent();
        }
    }
}
