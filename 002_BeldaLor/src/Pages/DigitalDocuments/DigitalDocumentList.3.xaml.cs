using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.SfListView.XForms;

namespace BeldaLor.Pages.DigitalDocuments
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DigitalDocumentList : ContentPageBase
	{

	}
}
