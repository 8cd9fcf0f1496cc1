/*
 * Runs the first step of a popup flow that requests a day-type change for the selected calendar
 * cell. The constructor follows the selected contractor to its team, then to its unit, and reads
 * that unit's CdiOpcao_MotivoLancFolga setting. It then fills the list according to the cell's
 * CdiTipoDia. On tap, if the setting is on, the flow continues in a second popup with the chosen
 * IdTipoDia. Otherwise it saves at once, refreshes the owner's calendar and shows a toast.
 */
namespace BeldaLor.Pages.Workforce
{
    using BeldaLor.Pages.PopUp;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Syncfusion.ListView.XForms;
    using BeldaLor.Helpers;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPanelWFMSolicitarFolga_Passo1 : ContentView
    {
        readonly Popup Me;
        readonly UserPanelWFMViewModel ViewModel;
        /// <summary>
        /// True when the unit control record's CdiOpcao_MotivoLancFolga equals 1; it decides
        /// whether tapping opens step 2 or saves directly.
        /// </summary>
        readonly bool CdiOpcao_MotivoLancFolga;
        readonly UserPanelWFM Owner;

        public UserPanelWFMSolicitarFolga_Passo1(Popup pPopup, UserPanelWFMViewModel pViewModel, UserPanelWFM pOwner)
        {
            InitializeComponent();
            Me = pPopup;
            ViewModel = pViewModel;
            Owner = pOwner;

            // Contractor, then team, then unit, then unit control record; each lookup takes the
            // first match.
            int IdEquipe = ViewModel.LstContratados.Where(w => w.IdContratado == ViewModel.Geral.ContratadoSelecionado).FirstOrDefault().IdEquipe;
            int IdUnidade = ViewModel.LstEquipes.Where(w => w.IdEquipe == IdEquipe).FirstOrDefault().IdUnidade;
            CdiOpcao_MotivoLancFolga = ViewModel.LstUnidadesControles.Where(w => w.IdUnidade == IdUnidade).FirstOrDefault().CdiOpcao_MotivoLancFolga == 1;

            // Sets the flag on every shared day-type item in the view model, so the list rows and
            // later steps see the same value.
            foreach (var item in ViewModel.LstTiposDias)
            {
                item.CdiOpcao_MotivoLancFolga = CdiOpcao_MotivoLancFolga;
            }

            // Type 1 lists day types with OplSolicFolga, type 2 lists those with OplSolicTrab,
            // type 3 lists a single undo entry, and any other value leaves the list unset.
            if (pViewModel.ItemCellSelecionado.CdiTipoDia == 1)
            {
                IEnumerable<ItemLstTiposDias> aux = ViewModel.LstTiposDias.Where(w => w.OplSolicFolga);
                LstSolicitacaoFolga.ItemsSource = aux;
            }
            else if (pViewModel.ItemCellSelecionado.CdiTipoDia == 2)
            {
                IEnumerable<ItemLstTiposDias> aux = ViewModel.LstTiposDias.Where(w => w.OplSolicTrab);
                LstSolicitacaoFolga.ItemsSource = aux;
            }
            else if (pViewModel.ItemCellSelecionado.CdiTipoDia == 3)
            {
                ObservableCollection<ItemLstTiposDias> aux = new ObservableCollection<ItemLstTiposDias>();
                // Step 2 receives IdTipoDia 1 for this entry; the direct path ignores the id and
                // undoes the request.
                aux.Add(new ItemLstTiposDias() { IdTipoDia = 1, DssTipoDia = LocalizationExtension.getDisplayString("UndoRequestDayOff"), CdiOpcao_MotivoLancFolga = CdiOpcao_MotivoLancFolga });
                LstSolicitacaoFolga.ItemsSource = aux;
            }
        }

        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            Me.animationType = PopupAnimationType.patSlideFromRight;
            Me.closePopup();
        }

        private async void LstSolicitacaoFolga_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (CdiOpcao_MotivoLancFolga)
            {
                Me.animationType = PopupAnimationType.patSlideFromLeft;
                Me.closePopup();

                // Sized from the main page, so on an 800-unit-tall page the height is 680.
                var SolicitarFolga = new Popup(sender)
                {
                    HeightRequest = Application.Current.MainPage.Height * 0.85,
                    WidthRequest = Application.Current.MainPage.Width * 0.95,
                    animationType = PopupAnimationType.patSlideFromRight
                };

                SolicitarFolga.contentTemplate = new DataTemplate(() => { return new UserPanelWFMSolicitarFolga_Passo2(SolicitarFolga, ViewModel, ((ItemLstTiposDias)e.ItemData).IdTipoDia, Owner); });
                SolicitarFolga.showPopup();
            }
            else
            {
                Owner.showOrHideFullPageActivityIndicator(true);

                try
                {
                    // Closes this popup before awaiting the save, leaving only the full-page
                    // indicator visible.
                    Me.closePopup();

                    if (ViewModel.ItemCellSelecionado.CdiTipoDia == 3)
                    {
                        await ViewModel.DesfazerSolicitacao();
                    }
                    else
                    {
                        await ViewModel.GravaTipoDia(((ItemLstTiposDias)e.ItemData).IdTipoDia, "");
                    }

                    // Reloads the calendar so the saved or undone day shows its new state.
                    Owner.PreencheCalendario();

                    Helpers.ScreenUtils.showOkToast(LocalizationExtension.getDisplayString("DayOffRequestSend"), 2000, null);
                }
                finally
                {
                    // Hides the indicator even if the save throws.
                    Owner.showOrHideFullPageActivityIndicator(false);
                }
            }
        }

        /// <summary>
        /// Exposes the title label to callers.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
