/*
 * Shows, inside a popup, the swap requests awaiting a decision for the selected contractor, and
 * lets the user approve or reject each one. Rows of LstSolicitacoesFolga that share a
 * CdiLogTransacao are merged into one ItemLstAprovacoes, which is bound to the list. The approve
 * and reject handlers close the popup and send the decision through the view model. After a
 * successful call, the owner panel reloads the period and redraws its calendar.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Pages.PopUp;

namespace BeldaLor.Pages.Workforce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPanelWFMAprovReprTrocaFolga : ContentView
    {
        /// <summary>
        /// Hosting popup, closed both by the close button and before a decision is sent.
        /// </summary>
        private Popup Me;
        private UserPanelWFMViewModel ViewModel;
        /// <summary>
        /// Panel that owns the activity indicator and the calendar that is redrawn after a
        /// decision.
        /// </summary>
        private UserPanelWFM Owner;
        public UserPanelWFMAprovReprTrocaFolga(Popup pPopup, UserPanelWFMViewModel pViewModel, UserPanelWFM pOwner)
        {
            InitializeComponent();
            Me = pPopup;
            ViewModel = pViewModel;
            Owner = pOwner;
            // The list must be built before the visibility checks, because they show either the
            // empty label or the list depending on its count.
            CarregaListaAprovacoes();
            LblEmpty.IsVisible = ViewModel.LstAprovacoes.Count() == 0;
            LstSolicitacaoTrocaFolga.IsVisible = ViewModel.LstAprovacoes.Count() != 0;
            LstSolicitacaoTrocaFolga.ItemsSource = ViewModel.LstAprovacoes;
        }

        /// <summary>
        /// Builds one entry per CdiLogTransacao from rows with status 9, in transaction order. For
        /// example, two rows with id 5, a Folga on 03/04 and a NovaFolga on 10/04, become one item
        /// holding both dates.
        /// </summary>
        private void CarregaListaAprovacoes()
        {
            // Clearing first stops a repeated call from adding duplicate entries.
            ViewModel.LstAprovacoes.Clear();
            foreach (ItemLstSolicitacoesFolga item in ViewModel.LstSolicitacoesFolga.Where(w => w.CdiContratado == ViewModel.Geral.ContratadoSelecionado && w.CdiStatusWFM == 9).OrderBy(o => o.CdiLogTransacao))
            {
                if (ViewModel.LstAprovacoes.Where(w => w.IdLogTransacao == item.CdiLogTransacao).Count() == 0)
                {
                    ViewModel.LstAprovacoes.Add(new ItemLstAprovacoes
                    {
                        IdLogTransacao = item.CdiLogTransacao,

                        DssNome = CarregaNomeSolicitante(item.CdiLogTransacao),

                        DataFolgaCedida = item.CdiTipoDiaWFM == (int)TipoDiaWFM.Folga ? item.DtdData.ToString("dd/MM/yyyy") : "",

                        DataNovaFolga = item.CdiTipoDiaWFM == (int)TipoDiaWFM.NovaFolga ? item.DtdData.ToString("dd/MM/yyyy") : "",

                        Motivo = item.DssMotivo,
                    });
                }
                else
                {
                    // A later row with the same transaction fills in the date the first row left
                    // empty.
                    var SolicitacaoIntercambio = ViewModel.LstAprovacoes.Where(w => w.IdLogTransacao == item.CdiLogTransacao).FirstOrDefault();

                    if (item.CdiTipoDiaWFM == (int)TipoDiaWFM.Folga)
                    {
                        SolicitacaoIntercambio.DataFolgaCedida = item.DtdData.ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        SolicitacaoIntercambio.DataNovaFolga = item.DtdData.ToString("dd/MM/yyyy");
                    }
                }
            }
        }

        private string CarregaNomeSolicitante(int CdiLogTransacao)
        {
            // Picks the row of the same transaction that belongs to another contractor. If no such
            // row or contractor exists, FirstOrDefault returns null and the member access throws.
            int IdSolicitante = ViewModel.LstSolicitacoesFolga.Where(w => w.CdiLogTransacao == CdiLogTransacao && w.CdiContratado != ViewModel.Geral.ContratadoSelecionado).FirstOrDefault().CdiContratado;
            return ViewModel.LstContratados.Where(w => w.IdContratado == IdSolicitante).FirstOrDefault().DssNome;
        }

        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            Me.closePopup();
        }

        private void BtAprovar_Tapped(object sender, EventArgs e)
        {
            // The tap parameter carries the list item bound to the tapped button.
            var Params = (e as TappedEventArgs).Parameter as ItemLstAprovacoes;
            AprovaReprovaTroca(true, Params.IdLogTransacao);
        }

        private void BtReprovar_Tapped(object sender, EventArgs e)
        {
            var Params = (e as TappedEventArgs).Parameter as ItemLstAprovacoes;
            AprovaReprovaTroca(false, Params.IdLogTransacao);
        }

        private async void AprovaReprovaTroca(bool Aprovar, int CdiLogTransacao)
        {

            // The finally block hides the indicator again even when the call throws.
            Owner.showOrHideFullPageActivityIndicator(true);
            try
            {
                Me.closePopup();
                // Reloading the period and redrawing the calendar happen only when the view model
                // reports success.
                if (await ViewModel.AprovaReprovaSolicitacoesTrocas(CdiLogTransacao, Aprovar))
                {
                    await ViewModel.CarregaPeriodicidade(ViewModel.Selecionado.CdiMes, ViewModel.Selecionado.DtiAno);
                    Owner.PreencheCalendario();
                }

            }
            finally
            {
                Owner.showOrHideFullPageActivityIndicator(false);
            }

        }
        public VisualElement getTitleElement()
        {
            return lblTitulo;
		}
	
	}
}
