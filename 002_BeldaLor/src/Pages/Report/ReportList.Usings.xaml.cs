using LeoJHarris.FormsPlugin.Abstractions;
using Syncfusion.SfListView.XForms;
using Syncfusion.XForms.Buttons;
using System.Runtime.CompilerServices;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Report
{
	public partial class ReportList : ContentPageBase
	{
	}
}
