/*
 * Runs the second step of a day-off swap inside a popup. The constructor lists the dates on which
 * the swap partner works while the selected contractor is off, and stores them in the shared view
 * model. Closing returns to step one in a new popup. Tapping a date saves it on the request, then
 * either opens step three or submits the request and refreshes the owner's calendar, depending on
 * a flag read from the unit's controls.
 */
using BeldaLor.Pages.PopUp;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BeldaLor.Pages.Workforce
{
    public partial class UserPanelWFMTrocarFolga_Passo2 : ContentView
    {
        readonly PopUp.Popup Me;
        /// <summary>
        /// True when the control record for the selected contractor's unit has
        /// CdiOpcao_MotivoLancFolga equal to 1. It picks the tap path and sets ExibeMotivo on every
        /// listed item.
        /// </summary>
        readonly bool CdiOpcao_MotivoLancFolga;
        readonly UserPanelWFMViewModel ViewModel;
        readonly UserPanelWFM Owner;
        public UserPanelWFMTrocarFolga_Passo2(PopUp.Popup pPopup, UserPanelWFMViewModel pViewModel, UserPanelWFM pOwner)
        {
            InitializeComponent();
            Me = pPopup;
            ViewModel = pViewModel;
            Owner = pOwner;

            // The lookup chains contractor to team to unit. Each FirstOrDefault result is used
            // directly, so each step expects a match.
            int IdEquipe = ViewModel.LstContratados.Where(w => w.IdContratado == ViewModel.Geral.ContratadoSelecionado).FirstOrDefault().IdEquipe;
            int IdUnidade = ViewModel.LstEquipes.Where(w => w.IdEquipe == IdEquipe).FirstOrDefault().IdUnidade;
            CdiOpcao_MotivoLancFolga = (ViewModel.LstUnidadesControles.Where(w => w.IdUnidade == IdUnidade).FirstOrDefault().CdiOpcao_MotivoLancFolga == 1);

            // Both queries skip the date of the selected cell and keep only days whose
            // CdiSituacaoDia is 1. DiasTrabalho holds the partner's work days and DiasFolga holds
            // the selected contractor's days off.
            var DiasTrabalho = ViewModel.LstDatas.Where(w => w.DataDia != ViewModel.ItemCellSelecionado.DataDia && w.IdContratado == ViewModel.SolicitacaoTrocaFolga.CdiContratadoTroca && w.OplDiaTrabalho == true && w.CdiSituacaoDia == 1);
            var DiasFolga = ViewModel.LstDatas.Where(w => w.DataDia != ViewModel.ItemCellSelecionado.DataDia && w.IdContratado == ViewModel.Geral.ContratadoSelecionado && w.OplDiaTrabalho == false && w.CdiSituacaoDia == 1);

            // The list is cleared first because it lives on the shared view model and would
            // otherwise keep dates from an earlier pass.
            ViewModel.LstDatasDisponiveisTroca.Clear();
            foreach (var wD in DiasTrabalho)
            {
                foreach (var wF in DiasFolga)
                {
                    // Keeps the dates found in both sets. For example, partner work days on the
                    // 3rd and 5th and contractor days off on the 5th and 7th give only the 5th.
                    if (wD.DataDia == wF.DataDia)
                    {
                        ViewModel.LstDatasDisponiveisTroca.Add(new ItemLstDatasDisponiveisTroca() { DtdTrabalho = wD.DataDia, ExibeMotivo = CdiOpcao_MotivoLancFolga });
                    }
                }
            }

            LstTrocarFolgaDate.ItemsSource = ViewModel.LstDatasDisponiveisTroca;
            // With no matches, the title and list are hidden and the empty label is shown instead.
            LblTitulo.IsVisible = ViewModel.LstDatasDisponiveisTroca.Count() > 0;
            LstTrocarFolgaDate.IsVisible = ViewModel.LstDatasDisponiveisTroca.Count() > 0;
            LblVazio.IsVisible = ViewModel.LstDatasDisponiveisTroca.Count() == 0;
        }
        void ClosePopup_Tapped(object sender, EventArgs e)
        {
            // Backward navigation slides opposite to the forward path used on a tap.
            Me.animationType = PopupAnimationType.patSlideFromRight;
            Me.closePopup();
            PopUp.Popup TrocarFolga = new PopUp.Popup(sender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromLeft
            };
            // The request is replaced and keeps only the wanted day-off date, so any partner or
            // work date chosen earlier is dropped.
            ViewModel.SolicitacaoTrocaFolga = new ItemSolicitacaoTrocaFolga()
            {
                DtdFolgaPretendida = ViewModel.ItemCellSelecionado.DataDia
            };
            TrocarFolga.contentTemplate = new DataTemplate(() =>
            {
                return new UserPanelWFMTrocarFolga_Passo1(TrocarFolga, ViewModel, Owner);
            });
            TrocarFolga.showPopup();
        }
        async void LstTrocarFolgaDate_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            ViewModel.SolicitacaoTrocaFolga.DtdTrabalhoTroca = ((ItemLstDatasDisponiveisTroca)e.ItemData).DtdTrabalho;
            if (CdiOpcao_MotivoLancFolga)
            {
                Me.animationType = PopupAnimationType.patSlideFromLeft;
                Me.closePopup();
                PopUp.Popup TrocarPasso3 = new PopUp.Popup(sender)
                {
                    HeightRequest = Application.Current.MainPage.Height * 0.85,
                    WidthRequest = Application.Current.MainPage.Width * 0.95,
                    animationType = PopupAnimationType.patSlideFromRight
                };
                TrocarPasso3.contentTemplate = new DataTemplate(() =>
                {
                    return new UserPanelWFMTrocarFolga_Passo3(TrocarPasso3, ViewModel, Owner);
                });
                TrocarPasso3.showPopup();
            }
            else
            {
                // The finally block hides the indicator even when TrocarFolga throws.
                Owner.showOrHideFullPageActivityIndicator(true);
                try
                {
                    Me.closePopup();
                    await ViewModel.TrocarFolga(ViewModel.SolicitacaoTrocaFolga);
                    Owner.PreencheCalendario();
                    Helpers.ScreenUtils.showOkToast(Helpers.LocalizationExtension.getDisplayString("DayOffRequestSend"), 2000);
                }
                finally
                {
                    Owner.showOrHideFullPageActivityIndicator(false);
                }
            }
        }

        public VisualElement getTitleElement()
        {
            return lblTitle;
        }
    }
}
