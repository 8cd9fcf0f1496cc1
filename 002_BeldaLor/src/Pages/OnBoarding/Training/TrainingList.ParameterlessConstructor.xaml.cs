/*
 * Gives the training list page a parameterless constructor that builds its compiled XAML layout.
 */
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding.Training
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrainingList : ContentPageBase
	{
		public TrainingList ()
		{
			// Must run first so controls named in the XAML exist before any code uses them.
			InitializeComponent ();
		}
	}
}
