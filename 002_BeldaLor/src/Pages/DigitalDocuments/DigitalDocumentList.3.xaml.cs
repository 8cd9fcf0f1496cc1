using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.SfListView.XForms;
using BeldaLor.CustomControl;
using BeldaLor.Pages.Todo;
using BeldaLor.Layer;
using BeldaLor.Classes;

namespace BeldaLor.Pages.DigitalDocuments
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DigitalDocumentList : ContentPageBase
	{

	}
}
