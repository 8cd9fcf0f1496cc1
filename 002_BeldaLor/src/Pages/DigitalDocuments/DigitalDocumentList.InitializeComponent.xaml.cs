using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.SfListView.XForms;
using Syncfusion.ListView.XForms;

namespace BeldaLor.Pages.DigitalDocuments
{
	public partial class DigitalDocumentList : ContentPageBase
	{
		private SfListView lstDigitalDocumentList;

		/// <summary>
		/// The page has no XAML: the list is built here, and the row templates chosen by
		/// DocumentTemplateSelector are kept in the page's resources under the keys it reads.
		/// </summary>
		private void InitializeComponent()
		{
			Title = getDisplayString("DigitalDocumentListTitle");

			Resources.Add("pendingDocumentTemplate", new DataTemplate(new ExpanderItemTemplate { root = this }.LoadDataTemplate));
			Resources.Add("signedDocumentTemplate", new DataTemplate(new SignedExpanderItemTemplate { root = this }.LoadDataTemplate));
			Resources.Add("unknownDocumentTemplate", createSpacerTemplate());

			lstDigitalDocumentList = new SfListView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				AutoFitMode = AutoFitMode.DynamicHeight,
				ItemSpacing = new Thickness(0, 0, 0, 1),
				LoadMoreOption = LoadMoreOption.Auto,
				LoadMorePosition = LoadMorePosition.Bottom,
				GroupHeaderTemplate = createGroupHeaderTemplate(),
				ItemTemplate = new DocumentTemplateSelector { owner = this }
			};
			lstDigitalDocumentList.ItemTapped += lstDigitalDocumentList_ItemTapped;

			var layout = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = (Color)findResource("ScreenBackgroundColor")
			};
			layout.Children.Add(lstDigitalDocumentList, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			Content = layout;
		}

		private sealed partial class ExpanderItemTemplate
		{
			/// <summary>
			/// Set to the page in the initializer when the template is registered, so it is
			/// non-null before any row is built.
			/// </summary>
			internal DigitalDocumentList root;
		}

		private sealed partial class SignedExpanderItemTemplate
		{
			internal DigitalDocumentList root;
		}
	}
}
