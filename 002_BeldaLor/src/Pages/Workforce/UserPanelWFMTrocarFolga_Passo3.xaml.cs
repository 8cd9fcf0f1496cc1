/*
 * Third step of a day-off change flow shown inside a popup: it collects a justification and
 * submits the pending request held in the shared view model. The constructor works out once
 * whether this unit requires a justification. The back tap closes this popup and reopens step 2
 * with the same view model and owner. Save validates, submits, refreshes the owner's calendar and
 * always hides the busy indicator.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Workforce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPanelWFMTrocarFolga_Passo3 : ContentView
    {
        #region InitParam
        private readonly Popup Me;
        private readonly UserPanelWFMViewModel ViewModel;
        private readonly UserPanelWFM Owner;
        private readonly bool CdiOpcao_ObrigarMotFolga;
        #endregion
        public UserPanelWFMTrocarFolga_Passo3(Popup pPopup, UserPanelWFMViewModel pViewModel, UserPanelWFM pOwner)
        {
            InitializeComponent();
            Me = pPopup;
            ViewModel = pViewModel;
            Owner = pOwner;
            // Walks from the selected contratado to its team, then to that team's unit. The flag
            // is computed only here, so later changes to these lists do not affect this view.
            int IdEquipe = ViewModel.LstContratados.Where(w => w.IdContratado == ViewModel.Geral.ContratadoSelecionado).FirstOrDefault().IdEquipe;
            int IdUnidade = ViewModel.LstEquipes.Where(w => w.IdEquipe == IdEquipe).FirstOrDefault().IdUnidade;
            // Only a value of exactly 1 makes the justification mandatory; any other value leaves
            // it optional.
            CdiOpcao_ObrigarMotFolga = ViewModel.LstUnidadesControles.Where(w => w.IdUnidade == IdUnidade).FirstOrDefault().CdiOpcao_ObrigarMotFolga == 1;
        }

        #region Componentes Visuais
        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            Me.animationType = PopupAnimationType.patSlideFromRight; //Faz com que a animação de fechamento (PopDown) seja na direita
            Me.closePopup();
            #region Retornar para os dias da folgas
            // Opens from the left to match this popup closing to the right. It reuses ViewModel
            // and Owner, so the pending request carries back to step 2.
            Popup TrocarPasso2 = new Popup(sender)
            {
                HeightRequest = ((Application.Current.MainPage).Height) * 0.85,
                WidthRequest = ((Application.Current.MainPage).Width) * 0.95,
                animationType = PopupAnimationType.patSlideFromLeft, //Faz com que a animação de abertura (PopUp) seja na esquerda
            };
            TrocarPasso2.contentTemplate = new DataTemplate(() => new UserPanelWFMTrocarFolga_Passo2(TrocarPasso2, ViewModel, Owner));
            TrocarPasso2.showPopup();
            #endregion
        }

        private async void Salvar_Click(object sender, EventArgs e)
        {
            if (CdiOpcao_ObrigarMotFolga)
            {
                // Null, empty and whitespace-only text all count as missing, and the method
                // returns before the busy indicator is shown.
                if (JustifManual.Text == null || JustifManual.Text.Trim() == "")
                {
                    ScreenUtils.showException(LocalizationExtension.getDisplayString("JustificationMandatory"));
                    return;
                }
            }
            Owner.showOrHideFullPageActivityIndicator(true);
            try
            {
                // The text is stored untrimmed and can be null when the justification is optional.
                ViewModel.SolicitacaoTrocaFolga.DssMotivo = JustifManual.Text;
                Me.closePopup();
                await ViewModel.TrocarFolga(ViewModel.SolicitacaoTrocaFolga);
                // The calendar refresh and the toast run only if TrocarFolga completes without
                // throwing; the finally block still hides the indicator if it throws.
                Owner.PreencheCalendario();
                ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("DayOffRequestSend"), 2000, null);
            }
            finally
            {
                Owner.showOrHideFullPageActivityIndicator(false);
            }
        }
        #endregion

        public VisualElement getTitleElement()
        {
            return lblTitle;
        }
    }
}
