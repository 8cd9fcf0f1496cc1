/*
 * Builds the report list page from its compiled XAML, then requests a minimum height of 400.
 */
using System.Runtime.CompilerServices;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Services;
using BeldaLor.Pages.Report;

[assembly: InternalsVisibleTo("Tests")]
namespace BeldaLor.Pages.Report
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportList 
	{
		public ReportList ()
		{
			InitializeComponent ();
			// Assigned after InitializeComponent, so this value overrides any minimum height the
			// XAML sets.
			this.MinimumHeightRequest = 400;
		}
    }
}
