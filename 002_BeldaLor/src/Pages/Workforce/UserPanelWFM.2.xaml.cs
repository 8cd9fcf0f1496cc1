using AnimationOnSwapCardExample;
using ObvobexMVVM.Android.WorkforceNew;
using ObvobexMVVM.iOS.WorkforceNew;
using ObvobexMVVM.Workforce;
using ObvobexMVVM.Workforce.BP;
using BeldaLor.Helpers;
using BeldaLor.Pages.Workforce;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.BadgeView;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using LineBreakMode = Xamarin.Forms.LineBreakMode;

namespace BeldaLor.Pages.Workforce
{
	public partial class UserPanelWFM : ContentPageBase
	{
		/// <summary>
		/// Builds the row template for the days-off and occurrences list. Each row holds two labels
		/// stacked in the same grid cell, and the bound flags decide which one shows.
		/// </summary>
		private static DataTemplate CriarTemplateFolgaOcorrencia()
		{
			return new DataTemplate(() =>
			{
				var lblTitulo = new Label
				{
					FontSize = 15,
					TextColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(-10, 0, 0, 0)
				};
				// The title row takes its colour as the background with white text, while the
				// detail label uses the same FontColor as text colour.
				lblTitulo.SetBinding(VisualElement.BackgroundColorProperty, "FontColor");
				lblTitulo.SetBinding(Label.TextProperty, "DssItem");
				// Visibility rests on two separate properties, Titulo and ConfigTitulo. If both
				// are true, the two labels overlap in one cell.
				lblTitulo.SetBinding(VisualElement.IsVisibleProperty, "Titulo");

				var lblItem = new Label
				{
					FontSize = 15,
					VerticalTextAlignment = TextAlignment.Center,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				lblItem.SetBinding(Label.TextColorProperty, "FontColor");
				lblItem.SetBinding(Label.HorizontalTextAlignmentProperty, "ConfigAlign");
				lblItem.SetBinding(Label.TextProperty, "DssItem");
				lblItem.SetBinding(VisualElement.IsVisibleProperty, "ConfigTitulo");

				var grid = new Grid();
				grid.Children.Add(new StackLayout { Children = { lblTitulo } });
				// Both stacks have no row or column set, so they share cell 0,0.
				grid.Children.Add(new StackLayout { Margin = new Thickness(5, 0, 0, 0), Children = { lblItem } });
				return grid;
			});
		}
	}
}
