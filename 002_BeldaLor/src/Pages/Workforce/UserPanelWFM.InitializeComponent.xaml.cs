/*
 * Builds the user panel page's visual tree in code rather than from XAML. InitializeComponent puts
 * the layout together from small static factories: Tocar wraps a handler in a tap recognizer,
 * Semana makes seven-column week grids, Seta makes month arrows bound to the view model, Botao
 * makes localized styled buttons, and CriarTemplateFolgaOcorrencia makes the list row template.
 * The week grids and list are kept in fields so they can be filled after construction.
 */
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
		private Label LblVoltar;
		private Syncfusion.ListView.XForms.SfListView ListaFolgasOcorrenciasDia;
		/// <summary>
		/// Six week rows hold any month, since a month can touch up to six calendar weeks.
		/// </summary>
		private Grid Semana_1, Semana_2, Semana_3, Semana_4, Semana_5, Semana_6;

		/// <summary>
		/// Builds the page in code: the back arrow and the title, the month with its previous and
		/// next arrows, the calendar (weekday names over six week rows of seven cells, which
		/// PreencheCalendario fills), the selected day's days off and occurrences, and the buttons.
		/// The bindings read ViewModel.Selecionado, the page's binding context.
		/// </summary>
		private void InitializeComponent()
		{
			Title = LocalizationExtension.getDisplayString("UserPanelWFM");

			LblVoltar = new Label { StyleId = "LblVoltar", FontSize = 20, VerticalTextAlignment = TextAlignment.Center, FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["fa-solid"] };
			LblVoltar.GestureRecognizers.Add(Tocar(BtnBackPage_Click));
			var titulo = new Label { FontSize = 20, VerticalTextAlignment = TextAlignment.Center };
			titulo.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
			NavigationPage.SetTitleView(this, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { LblVoltar, titulo } });

			var mesAno = new Label { FontSize = 18, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Center };
			mesAno.SetBinding(Label.TextProperty, "MesAnoSelecionado");
			var mesAnoLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(20, 10),
				Children = { Seta("MesAnoDown", "\uF053", MesAnoDown_Click, "NaoPrimeiroMes", "OpacityNaoPrimeiroMes"), mesAno, Seta("MesAnoUp", "\uF054", MesAnoUp_Click, "NaoUltimoMes", "OpacityNaoUltimoMes") }
			};

			var diasSemana = Semana("DiasSemana");
			for (int i = 0; i < 7; i++)
				diasSemana.Children.Add(new Label { Text = App.currentCultureInfo.DateTimeFormat.AbbreviatedDayNames[i], FontSize = 13, HorizontalTextAlignment = TextAlignment.Center }, i, 0);
			var calendario = new StackLayout
			{
				Spacing = 1,
				Children = { diasSemana, (Semana_1 = Semana("Semana_1")), (Semana_2 = Semana("Semana_2")), (Semana_3 = Semana("Semana_3")), (Semana_4 = Semana("Semana_4")), (Semana_5 = Semana("Semana_5")), (Semana_6 = Semana("Semana_6")) }
			};

			ListaFolgasOcorrenciasDia = new Syncfusion.ListView.XForms.SfListView { StyleId = "ListaFolgasOcorrenciasDia", ItemTemplate = CriarTemplateFolgaOcorrencia() };

			var aprovacoes = new SfBadgeView { Content = Botao("BtnAprovaReprovaTrocaFolga", "RecevedRequestsWFM", BtnAprovaReprovaTrocaFolga_Click) };
			aprovacoes.SetBinding(SfBadgeView.BadgeTextProperty, "AprovacoesTrocaFolgasPendende");
			var botoes = new StackLayout
			{
				Padding = new Thickness(20, 10),
				Children = { Botao("BtnSolicitarFolga", "RequestDayOff", BtnSolicitarFolga_Click), Botao("BtnTrocarFolga", "ChangeDayOff", BtnTrocarFolga_Click), aprovacoes, Botao("BtnSalvar", "Save", Salvar_Click) }
			};

			Content = new Grid { Children = { new ScrollView { Content = new StackLayout { Children = { mesAnoLayout, calendario, ListaFolgasOcorrenciasDia, botoes } } } } };
		}

		/// <summary>
		/// Labels have no Clicked event, so tap handlers are attached through a recognizer.
		/// </summary>
		private static TapGestureRecognizer Tocar(System.EventHandler pHandler)
		{
			var tap = new TapGestureRecognizer();
			tap.Tapped += pHandler;
			return tap;
		}

		/// <summary>
		/// Each of the seven star columns takes an equal share of the width. Rows appear when
		/// children are added with a row index, as the day names are at row 0.
		/// </summary>
		private static Grid Semana(string pNome)
		{
			var semana = new Grid { StyleId = pNome, ColumnSpacing = 1 };
			for (int i = 0; i < 7; i++)
				semana.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			return semana;
		}

		/// <summary>
		/// The arrow's enabled state and opacity follow the view-model properties named by
		/// pHabilitado and pOpacidade, for example NaoPrimeiroMes for the previous-month arrow.
		/// </summary>
		private static Label Seta(string pNome, string pTexto, System.EventHandler pHandler, string pHabilitado, string pOpacidade)
		{
			var seta = new Label { StyleId = pNome, Text = pTexto, FontSize = 20, VerticalTextAlignment = TextAlignment.Center, FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["fa-solid"] };
			seta.SetBinding(IsEnabledProperty, pHabilitado);
			seta.SetBinding(OpacityProperty, pOpacidade);
			seta.GestureRecognizers.Add(Tocar(pHandler));
			return seta;
		}

		private static Button Botao(string pNome, string pTexto, System.EventHandler pHandler)
		{
			var botao = new Button { StyleId = pNome, Text = LocalizationExtension.getDisplayString(pTexto) };
			// A dynamic resource picks up later replacements of DefaultButton.
			botao.SetDynamicResource(StyleProperty, "DefaultButton");
			botao.Clicked += pHandler;
			return botao;
		}

		/// <summary>
		/// Both labels show DssItem. Titulo shows the white-on-FontColor heading, and ConfigTitulo
		/// shows the plain item text coloured with FontColor.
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
				lblTitulo.SetBinding(VisualElement.BackgroundColorProperty, "FontColor");
				lblTitulo.SetBinding(Label.TextProperty, "DssItem");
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
				// Both stacks share cell 0,0 and overlap, so the visibility bindings decide what a
				// row shows.
				grid.Children.Add(new StackLayout { Margin = new Thickness(5, 0, 0, 0), Children = { lblItem } });
				return grid;
			});
		}
	}
}
