/*
 * A list cell whose views come from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoDetailTextViewCell : ViewCell
    {
        public InfoDetailTextViewCell()
        {
            // Without this call the cell's XAML views are never created.
            InitializeComponent();
        }
    }
}
