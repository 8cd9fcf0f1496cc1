/*
 * Second step of a day-off request shown inside a popup. The constructor reads the selected
 * contracted person's team, then the team's unit, then that unit's control entry, to decide
 * whether a justification is required. Going back closes this popup and opens a new one with step
 * 1, reusing the same view model and owner. Saving checks the justification, closes the popup,
 * then either undoes the request or records the day type. It then refreshes the owner's calendar
 * while a full-page activity indicator is shown.
 */
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using BeldaLor.Pages;
using BeldaLor.Pages.PopUp;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Workforce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPanelWFMSolicitarFolga_Passo2 : ContentView
    {
	    /// <summary>
	    /// Popup hosting this view; it is closed both when going back and when saving.
	    /// </summary>
	    private readonly BeldaLor.Pages.PopUp.Popup Me;

        private readonly UserPanelWFMViewModel ViewModel;

        private readonly int IdTipoDia;

        private readonly UserPanelWFM Owner;

        private readonly bool CdiOpcao_ObrigarMotFolga;
        public UserPanelWFMSolicitarFolga_Passo2(BeldaLor.Pages.PopUp.Popup pPopup, UserPanelWFMViewModel pViewModel, int pIdTipoDia, UserPanelWFM pOwner)
        {
            this.InitializeComponent();
            this.Me = pPopup;
            this.ViewModel = pViewModel;
            this.IdTipoDia = pIdTipoDia;
            this.Owner = pOwner;
			// Chained lookups: selected contracted person → IdEquipe → the team's IdUnidade → that
			// unit's control row.
			int IdEquipe = this.ViewModel.LstContratados.Where<ItemLstContratados>((ItemLstContratados w) => w.IdContratado == this.ViewModel.Geral.ContratadoSelecionado).FirstOrDefault<ItemLstContratados>().IdEquipe;
            int IdUnidade = this.ViewModel.LstEquipes.Where<ItemLstEquipes>((ItemLstEquipes w) => w.IdEquipe == IdEquipe).FirstOrDefault<ItemLstEquipes>().IdUnidade;
            // Only the value 1 makes the justification mandatory; any other value leaves it
            // optional.
            this.CdiOpcao_ObrigarMotFolga = (this.ViewModel.LstUnidadesControles.Where<ItemLstUnidadesControles>((ItemLstUnidadesControles w) => w.IdUnidade == IdUnidade).FirstOrDefault<ItemLstUnidadesControles>().CdiOpcao_ObrigarMotFolga == 1);
        }

        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            this.Me.animationType = PopupAnimationType.patSlideFromRight;
            this.Me.closePopup();

			// New popup sized to 85% of the main page height and 95% of its width, sliding in from
			// the left.
			BeldaLor.Pages.PopUp.Popup popup = new BeldaLor.Pages.PopUp.Popup(sender)
			{
				HeightRequest = Application.Current.MainPage.Height * 0.85,
				WidthRequest = Application.Current.MainPage.Width * 0.95,
				animationType = PopupAnimationType.patSlideFromLeft
			};
			popup.contentTemplate = new DataTemplate(() => new UserPanelWFMSolicitarFolga_Passo1(popup, this.ViewModel, this.Owner));
			popup.showPopup();
        }

        private async void Salvar_Clicked(object sender, EventArgs e)
        {
            if (this.CdiOpcao_ObrigarMotFolga)
            {
                // Null, empty and whitespace-only text are all rejected when the justification is
                // mandatory.
                if (this.JustifManual.Text == null || this.JustifManual.Text.Trim() == "")
                {
                    ScreenUtils.showException(LocalizationExtension.getDisplayString("JustificationMandatory"));
                    return;
                }
            }

            this.Owner.showOrHideFullPageActivityIndicator(true);          
            try
            {
                this.Me.closePopup();

                // A selected cell with CdiTipoDia 3 has its request undone, and the typed
                // justification and IdTipoDia are ignored.
                if (this.ViewModel.ItemCellSelecionado.CdiTipoDia == 3)
                {
                    await this.ViewModel.DesfazerSolicitacao();
                }
                else
                {
                    await this.ViewModel.GravaTipoDia(this.IdTipoDia, this.JustifManual.Text);
                }
                
                // Calendar is refreshed only after the awaited call completes without throwing.
                this.Owner.PreencheCalendario();

                ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("DayOffRequestSend"), 2000, null);
            }
            finally
            {
                // Runs even if the save throws, so the indicator is never left visible.
                this.Owner.showOrHideFullPageActivityIndicator(false);
            }
        }

        public VisualElement getTitleElement()
        {
            return this.lblTitulo;
        }
    }
}
