/*
 * Shows a month calendar for the selected contracted person and lets the user request, swap and
 * approve days off from it. Init creates the view model's server class, loads its lists, then
 * builds the calendar; the month arrows reload the period and rebuild it the same way. Tapping a
 * day stores it in ViewModel.ItemCellSelecionado and fills the detail list below the calendar, and
 * the request and swap buttons read that selection. Each popup gets the same view model and this
 * page. Closing the page first asks the view model for pending items and either shows a popup or
 * leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Syncfusion.ListView.XForms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinUtils;

using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;

namespace BeldaLor.Pages.Workforce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPanelWFM : ContentPageBase
    {
        /// <summary>
        /// Holds every loaded list and the current day selection; the popups share this same
        /// instance.
        /// </summary>
        readonly UserPanelWFMViewModel ViewModel;

        public UserPanelWFM(string pSeverContext) : base(pSeverContext)
        {
            InitializeComponent();

            // Picks a different glyph for the back label on iOS than on other platforms.
            LblVoltar.Text = Device.RuntimePlatform == "iOS" ? "\uF053" : "\uF060";
            ViewModel = new UserPanelWFMViewModel(pSeverContext);
            // Init keeps running after internalInitialize returns, so the indicator is hidden by
            // Init's own finally block instead.
            this.canHideActivityIndicatorAfterInitialize = false;
            // Page bindings resolve against the selected period object, not the view model, so the
            // detail list's source is set directly.
            this.BindingContext = ViewModel.Selecionado;
            ListaFolgasOcorrenciasDia.ItemsSource = ViewModel.LstFolgasOcorrenciasDia;
            UseCustomBackButton = true;

            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// Releases the server class that Init created.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            ViewModel.DestroyServerClass();
        }

        protected override bool internalInitialize()
        {
            // Init is async void and is not awaited, so true is returned while loading is still in
            // progress.
            Init();
            return true;
        }

        private async void Init()
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                // The server class must exist before any of the loads below run.
                await ViewModel.CreateServerClass();

                // Day types and teams load at the same time; the period load waits for both.
                await Task.WhenAll(ViewModel.CarregaTiposDias(), ViewModel.CarregaEquipesContratados());
                await ViewModel.CarregaPeriodicidade(0,0);

                // Runs only after all loads finish, because the calendar reads LstDatas,
                // LstOcorrencias and LstSolicitacoesFolga.
                PreencheCalendario();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Places every date from DtdApuracaoWFMInicio to DtdApuracaoWFMFim, inclusive, into six
        /// week grids, with the column taken from DayOfWeek (Sunday is 0). For example, a period
        /// starting on a Wednesday puts its first cell in column 3 of Semana_1.
        /// </summary>
        public void PreencheCalendario()
        {
            LimpaCalendario();

            var Temp = ViewModel.Selecionado.DtdApuracaoWFMInicio;
            int Semana = 1;
            int DiaSemana = (int)Temp.DayOfWeek;
            while(Temp <= ViewModel.Selecionado.DtdApuracaoWFMFim)
            {
                // Every date in the range needs a LstDatas entry for the selected person; if one
                // is missing, ItemCalendario is null and the next line throws.
                var ItemCalendario = ViewModel.LstDatas.Where(w=> w.IdContratado == ViewModel.Geral.ContratadoSelecionado && w.DataDia == Temp).FirstOrDefault();
                // The day is flagged when any occurrence shares its CdiQuadroPessoaWFMItem.
                ItemCalendario.OplExisteOcorrencia = ViewModel.LstOcorrencias.Where(w => w.CdiQuadroPessoaWFMItem == ItemCalendario.CdiQuadroPessoaWFMItem).Count() > 0;
                // The day is flagged when any other person has a non-working entry on the same
                // date.
                ItemCalendario.OplExisteContratadosFolga = ViewModel.LstDatas.Where(w => w.DataDia == Temp && w.IdContratado != ViewModel.Geral.ContratadoSelecionado && w.OplDiaTrabalho == false).Count() > 0;
                // Only the selected person's requests with CdiStatusWFM 9 count as pending here.
                ItemCalendario.OplExisteAprovacoesPendentes = ViewModel.LstSolicitacoesFolga.Where(w => w.CdiContratado == ViewModel.Geral.ContratadoSelecionado && w.DtdData == Temp && w.CdiStatusWFM == 9).Count() > 0;
                var DiaCell = new ItemCellCalendar(ItemCalendario);
                DiaCell.OnItemCell_Click += OnItemCell_Click;

                // The six rows hold at most 42 positions, counting the leading offset; a date that
                // lands in a seventh week matches no case and gets no cell.
                switch (Semana)
                {
                    case 1:
                        Semana_1.Children.Add(DiaCell, DiaSemana,0);
                        break;
                    case 2:
                        Semana_2.Children.Add(DiaCell, DiaSemana, 0);
                        break;
                    case 3:
                        Semana_3.Children.Add(DiaCell, DiaSemana, 0);
                        break;
                    case 4:
                        Semana_4.Children.Add(DiaCell, DiaSemana, 0);
                        break;
                    case 5:
                        Semana_5.Children.Add(DiaCell, DiaSemana, 0);
                        break;
                    case 6:
                        Semana_6.Children.Add(DiaCell, DiaSemana, 0);
                        break;
                }

                DiaSemana++;

                // After Saturday (column 6) the column becomes 7, so it wraps to Sunday (0) on the
                // next week row.
                if(DiaSemana >= 7)
                {
                    DiaSemana = 0;
                    Semana++;
                }

                Temp = Temp.AddDays(1);
            }

            // The pending count is refreshed after every rebuild.
            AtualizaAprovacoesPendentes();
        }

        /// <summary>
        /// Empties all six grids before a rebuild.
        /// </summary>
        private void LimpaCalendario()
        {
            Semana_1.Children.Clear();
            Semana_2.Children.Clear();
            Semana_3.Children.Clear();
            Semana_4.Children.Clear();
            Semana_5.Children.Clear();
            Semana_6.Children.Clear();

            // Resets the selection so the buttons cannot act on a day from the previous month;
            // with no selection, the request and swap buttons show SelectOneDay.
            ViewModel.ItemCellSelecionado = null;
        }

        private void AtualizaAprovacoesPendentes()
        {
            // Counts distinct CdiLogTransacao values, so several days under one transaction count
            // once. For example, three pending entries under two transaction ids give "2".
            ViewModel.Selecionado.AprovacoesTrocaFolgasPendende = ViewModel.LstSolicitacoesFolga.Where(w=> w.CdiContratado == ViewModel.Geral.ContratadoSelecionado && w.CdiStatusWFM == 9).GroupBy(g => g.CdiLogTransacao).Count().ToString();
        }

        async void MesAnoDown_Click(System.Object sender, System.EventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                var Mes = ViewModel.Selecionado.CdiMes;
                var Ano = ViewModel.Selecionado.DtiAno;
                // January wraps to December of the previous year; month 1 of year N becomes month
                // 12 of year N-1.
                if (Mes == 1)
                {
                    Mes = 12;
                    Ano--;
                }
                else
                {
                    Mes--;
                }

                await ViewModel.CarregaPeriodicidade(Mes,Ano);

                PreencheCalendario();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        async void MesAnoUp_Click(System.Object sender, System.EventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            { 
                var Mes = ViewModel.Selecionado.CdiMes;
                var Ano = ViewModel.Selecionado.DtiAno;

                // December wraps to January of the next year; month 12 of year N becomes month 1
                // of year N+1.
                if (Mes == 12)
                {
                    Mes = 1;
                    Ano++;
                }
                else
                {
                    Mes++;
                }

                await ViewModel.CarregaPeriodicidade(Mes, Ano);
                PreencheCalendario();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        void OnItemCell_Click(ItemLstDatas ItemSelecionado)
        {
            // Clears the flag on every entry, including other people's entries, so that only the
            // tapped day stays marked.
            foreach (var Dia in ViewModel.LstDatas)
            {
                Dia.OplDiaSelecionado = false;
            }

            ItemSelecionado.OplDiaSelecionado = true;
            ViewModel.ItemCellSelecionado = ItemSelecionado;

            CarregaListaFolgasOcorrenciasDia();
        }

        /// <summary>
        /// Builds one flat list with up to three sections, in this order: days off, alerts, pending
        /// approvals. Each section is a header row (Titulo true) followed by its detail rows, and a
        /// section with no rows gets no header.
        /// </summary>
        void CarregaListaFolgasOcorrenciasDia()
        {
            ViewModel.LstFolgasOcorrenciasDia.Clear();

            // Lists the other people who are not working on the selected date; the selected person
            // is excluded.
            var LstFolgas = ViewModel.LstDatas.Where(w => w.DataDia == ViewModel.ItemCellSelecionado.DataDia && w.OplDiaTrabalho == false && w.IdContratado != ViewModel.Geral.ContratadoSelecionado);
            if (LstFolgas.Count() > 0)
            {

                ViewModel.LstFolgasOcorrenciasDia.Add(new ItemLstFolgasOcorrenciasDia()
                {
                    Tipo = TipoOcorrencia.Folgas,
                    Titulo = true,
                    DssItem = LocalizationExtension.getDisplayString("DayOffEmployees")
                });

                foreach (var Item in LstFolgas)
                {
                    
                    ViewModel.LstFolgasOcorrenciasDia.Add(new ItemLstFolgasOcorrenciasDia()
                    {
                        Tipo = TipoOcorrencia.Folgas,
                        Titulo = false,
                        DssItem = ViewModel.LstContratados.Where(w => w.IdContratado == Item.IdContratado).FirstOrDefault().DssNome
                    });
                }
            }
                
            // Alerts are matched by CdiQuadroPessoaWFMItem, not by date.
            var LstOcorrencias = ViewModel.LstOcorrencias.Where(w => w.CdiQuadroPessoaWFMItem == ViewModel.ItemCellSelecionado.CdiQuadroPessoaWFMItem);
            if (LstOcorrencias.Count() > 0)
            {
                ViewModel.LstFolgasOcorrenciasDia.Add(new ItemLstFolgasOcorrenciasDia()
                {
                    Tipo = TipoOcorrencia.Alertas,
                    Titulo = true,
                    DssItem = LocalizationExtension.getDisplayString("Alerts")
                });

                foreach (var Item in LstOcorrencias)
                {
                    ViewModel.LstFolgasOcorrenciasDia.Add(new ItemLstFolgasOcorrenciasDia()
                    {
                        Tipo = TipoOcorrencia.Alertas,
                        Titulo = false,
                        DssItem = Item.D1sCriterioEleicaoWFM
                    });
                }
            }

            // Uses the same status 9 filter as the calendar flag, limited to the selected date.
            var LstAprovacoesPendentes = ViewModel.LstSolicitacoesFolga.Where(w => w.CdiContratado == ViewModel.Geral.ContratadoSelecionado && w.DtdData == ViewModel.ItemCellSelecionado.DataDia && w.CdiStatusWFM == 9);
            if (LstAprovacoesPendentes.Count() > 0)
            {
                
                ViewModel.LstFolgasOcorrenciasDia.Add(new ItemLstFolgasOcorrenciasDia()
                {
                    Tipo = TipoOcorrencia.Aprovacoes,
                    Titulo = true,
                    DssItem = LocalizationExtension.getDisplayString("PendingApprovals")
                });

                
                foreach (var Item in LstAprovacoesPendentes)
                {
                    ViewModel.LstFolgasOcorrenciasDia.Add(new ItemLstFolgasOcorrenciasDia()
                    {
                        Tipo = TipoOcorrencia.Aprovacoes,
                        Titulo = false,
                        DssItem = Item.D1sTipoDiaWFM
                    });
                }
            }
        }

        void BtnSolicitarFolga_Click(System.Object sender, System.EventArgs e)
        {
            // Goes from person to team to unit to stage code; each FirstOrDefault result is used
            // right away, so every link must exist.
            var IdEquipe = ViewModel.LstContratados.Where(w=> w.IdContratado == ViewModel.Geral.ContratadoSelecionado).FirstOrDefault().IdEquipe;
            var IdUnidade = ViewModel.LstEquipes.Where(w => w.IdEquipe == IdEquipe).FirstOrDefault().IdUnidade;
            var CdiCodEtapa = ViewModel.LstUnidadesControles.Where(w => w.IdUnidade == IdUnidade).FirstOrDefault().CdiCodEtapa;

            // With any stage code other than 3, the click does nothing and shows no message.
            if (CdiCodEtapa == 3)
            {
                if (ViewModel.ItemCellSelecionado == null)
                {
                    ScreenUtils.showException(LocalizationExtension.getDisplayString("SelectOneDay"));
                    return;
                }

                // Only CdiSituacaoDia 1 opens the request; any other value returns silently,
                // unlike the swap button, which explains why it stops.
                if(ViewModel.ItemCellSelecionado.CdiSituacaoDia == 1)
                {
                    var SolicitarFolga = new Popup(sender)
                    {
                        HeightRequest = ((VisualElement)Application.Current.MainPage).Height * 0.85,
                        WidthRequest = ((VisualElement)Application.Current.MainPage).Width * 0.95,
                        animationType = PopupAnimationType.patSlideFromRight
                    };

                    // The template passes the popup, the shared view model and this page into the
                    // first step.
                    SolicitarFolga.contentTemplate = new DataTemplate(() => new UserPanelWFMSolicitarFolga_Passo1(SolicitarFolga, ViewModel, this));
                    SolicitarFolga.showPopup();
                }
            }
        }

        void BtnTrocarFolga_Click(System.Object sender, System.EventArgs e)
        {
            var IdEquipe = ViewModel.LstContratados.Where(w => w.IdContratado == ViewModel.Geral.ContratadoSelecionado).FirstOrDefault().IdEquipe;
            var IdUnidade = ViewModel.LstEquipes.Where(w => w.IdEquipe == IdEquipe).FirstOrDefault().IdUnidade;
            var CdiCodEtapa = ViewModel.LstUnidadesControles.Where(w => w.IdUnidade == IdUnidade).FirstOrDefault().CdiCodEtapa;

            if (CdiCodEtapa == 3)
            {
                if (ViewModel.ItemCellSelecionado == null)
                {
                    ScreenUtils.showException(LocalizationExtension.getDisplayString("SelectOneDay"));
                    return;
                }

                // The checks run in a fixed order: a day must be selected, then the person must be
                // active that day, then the day must be a working day.
                if (ViewModel.ItemCellSelecionado.CdiSituacaoDia != 1)
                {
                    ScreenUtils.showException("Contratado não está ativo nesse dia");
                    return;
                }

                if (ViewModel.ItemCellSelecionado.OplDiaTrabalho == false)
                {
                    ScreenUtils.showException("Contratado já está em folga nesse dia");
                    return;
                }

                var TrocarFolga = new Popup(sender)
                {
                    HeightRequest = ((VisualElement)Application.Current.MainPage).Height * 0.85,
                    WidthRequest = ((VisualElement)Application.Current.MainPage).Width * 0.95,
                    animationType = PopupAnimationType.patSlideFromRight
                };

                // A new request object is created for each attempt so that values from an earlier
                // swap do not carry over. It starts with the chosen day as the wanted day off.
                ViewModel.SolicitacaoTrocaFolga = new ItemSolicitacaoTrocaFolga();
                ViewModel.SolicitacaoTrocaFolga.DtdFolgaPretendida = ViewModel.ItemCellSelecionado.DataDia;

                TrocarFolga.contentTemplate = new DataTemplate(() => new UserPanelWFMTrocarFolga_Passo1(TrocarFolga, ViewModel, this));
                TrocarFolga.showPopup();
            }
        }

        void BtnAprovaReprovaTrocaFolga_Click(System.Object sender, System.EventArgs e)
        {
            // Approval has no stage or selection checks and always opens.
            var AprovaReprovaTrocarFolga = new Popup(sender)
            {
                HeightRequest = ((VisualElement)Application.Current.MainPage).Height * 0.85,
                WidthRequest = ((VisualElement)Application.Current.MainPage).Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight
            };

            AprovaReprovaTrocarFolga.contentTemplate = new DataTemplate(() => new UserPanelWFMAprovReprTrocaFolga(AprovaReprovaTrocarFolga, ViewModel, this));
            AprovaReprovaTrocarFolga.showPopup();
        }

        async void Salvar_Click(System.Object sender, System.EventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                // Salvar returns a success flag and an error message; only the message is shown on
                // failure.
                var (sucess, error) = await ViewModel.Salvar();

                if (sucess)
                {
                    // The toast stays for 2000 ms, and its callback then opens the app rating
                    // dialog.
                    ScreenUtils.showOkToast(getDisplayString("AdjustTimesheetRecordsOk"), 2000, async () => await App.showAppRatingDialog());
                }
                else
                {
                    ScreenUtils.showException(error);
                }
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void BtnBackPage_Click(object sender, EventArgs e)
        {
            DoClosePage(sender);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the default back navigation; DoClosePage decides whether the
            // page closes.
            DoClosePage(this);
            return true;
        }

        private async void DoClosePage(object pSender)
        {
            int Pendentes = 0;
            showOrHideFullPageActivityIndicator(true);
            try
            {
                // The indicator is hidden before any popup appears, even if the check throws.
                Pendentes = await ViewModel.VerificarItensPendentes();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }

            // A positive count shows the exit-action popup instead of closing, and that popup
            // receives this page. A negative count matches neither branch and leaves the page
            // open.
            if (Pendentes > 0)
            {
                var BeforeCloseAction = new Popup(pSender)
                {
                    HeightRequest = 400,
                    WidthRequest = ((VisualElement)Application.Current.MainPage).Width * 0.95,
                    animationType = PopupAnimationType.patFadeIn
                };

                BeforeCloseAction.contentTemplate = new DataTemplate(() => new UserPanelWFMSolicitaAcaoSair(BeforeCloseAction, ViewModel, this));
                BeforeCloseAction.showPopup();
            }
            else if (Pendentes == 0)
            {
                // Pops with animation only when nothing is pending.
                await Navigation.PopAsync(true);
            }
        }
    }
}
