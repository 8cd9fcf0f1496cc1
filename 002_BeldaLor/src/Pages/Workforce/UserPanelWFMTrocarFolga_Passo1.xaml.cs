/*
 * Shows the first step of a two-popup flow for one selected day. The constructor filters
 * ViewModel.LstDatas to entries on that DataDia that are not working days and not for the selected
 * contratado, and fills ViewModel.LstContratadosFolgasDia with their ids and names. Tapping an
 * entry records its IdContratado on ViewModel.SolicitacaoTrocaFolga and opens
 * UserPanelWFMTrocarFolga_Passo2 with the same view model, which is how the second step sees the
 * choice.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;

using Syncfusion.ListView.XForms;

namespace BeldaLor.Pages.Workforce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPanelWFMTrocarFolga_Passo1 : ContentView
    {
        readonly Popup Me;
        readonly UserPanelWFMViewModel ViewModel;
        readonly UserPanelWFM Owner;

        #region contrutor
        public UserPanelWFMTrocarFolga_Passo1(Popup pPopup, UserPanelWFMViewModel pViewModel, UserPanelWFM pOwner)
        {
            InitializeComponent();

            Me = pPopup;
            ViewModel = pViewModel;
            Owner = pOwner;

            //ITENS PARA TROCAR FOLGA DIA
            var LstContratadosFolgasDia = ViewModel.LstDatas.Where(w => w.DataDia == ViewModel.ItemCellSelecionado.DataDia && !w.OplDiaTrabalho && w.IdContratado != ViewModel.Geral.ContratadoSelecionado);

            // The collection lives on the shared view model, so clearing it drops entries left
            // from an earlier opening.
            ViewModel.LstContratadosFolgasDia.Clear();
            foreach (var item in LstContratadosFolgasDia)
                ViewModel.LstContratadosFolgasDia.Add(new ItemLstContratadosFolgasDia()
                {
                    IdContratado = item.IdContratado,
                    DssNome = ViewModel.LstContratados.Where(w => w.IdContratado == item.IdContratado).FirstOrDefault().DssNome
                });
            LstTrocarFolga.ItemsSource = ViewModel.LstContratadosFolgasDia;
            // The list and title show only when there is at least one entry; LblVazio covers the
            // zero case, so one of the two states is always visible.
            LstTrocarFolga.IsVisible = ViewModel.LstContratadosFolgasDia.Count() > 0;
            LblTitulo.IsVisible = ViewModel.LstContratadosFolgasDia.Count() > 0;
            LblTitulo.Text = String.Format("SelectEmployeeChangeDayOff".getDisplayString(), ViewModel.ItemCellSelecionado.DataDia.ToString("dd/MM/yyyy")); 
            LblVazio.IsVisible = ViewModel.LstContratadosFolgasDia.Count() == 0;
        }
        #endregion

        #region eventos
        void ClosePopup_Tapped(object sender, EventArgs e)
        {
            Me.animationType = PopupAnimationType.patSlideFromRight;
            Me.closePopup();
        }

        void LstTrocarFolga_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // This popup slides out to the left while step 2 slides in from the right.
            Me.animationType = PopupAnimationType.patSlideFromLeft;
            Me.closePopup();

            Popup TrocarPasso2 = new Popup(sender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight
            };
            // This is set before step 2 is built so that step 2 can read it.
            ViewModel.SolicitacaoTrocaFolga.CdiContratadoTroca = (e.ItemData as ItemLstContratadosFolgasDia).IdContratado;
            TrocarPasso2.contentTemplate = new DataTemplate(() =>
            {
                // The popup is passed in so that step 2 can close itself.
                return new UserPanelWFMTrocarFolga_Passo2(TrocarPasso2, ViewModel, Owner);
            });
            TrocarPasso2.showPopup();
        }
        #endregion

        public VisualElement getTitleElement()
        {
            return lblTitle;
        }
    }
}
