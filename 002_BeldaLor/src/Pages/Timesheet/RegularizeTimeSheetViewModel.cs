/*
 * Loads timesheet data from a remote service and prepares it for binding. The load runs in three
 * stages: people and lookup tables, then the months of the selected person, then one month's days,
 * punches, events and hour-bank totals. The three filter methods then narrow those lists to the
 * selected day, or to the divergent days. CarregaContratados opens the transaction and stores
 * Handle, which every later call reuses, so it must run first. CarregaMesAno needs
 * ContratadoSelecionado and sets the current year and month that CarregaMarcacoes sends. Each
 * reply is a buffer of rows whose first int field tags the kind of record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using Plugin.Media.Abstractions;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;

namespace BeldaLor.Pages.Timesheet
{
    /// <summary>
    /// Each settable property raises notifyPropertyChanged with its own name as a string literal,
    /// so renaming a property also means changing that string.
    /// </summary>
    public class RegularizeTimeSheetViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by CarregaContratados from the transaction it opens and passed to every later call;
        /// it stays 0 until that first call returns.
        /// </summary>
        public uint Handle;

        /// <summary>
        /// CarregaMesAno and CarregaMarcacoes read CdiContratado from this without a null check, so
        /// a person must be selected before either runs.
        /// </summary>
        private itemLstContratados _ContratadoSelecionado;
        public itemLstContratados ContratadoSelecionado
        {
            get => _ContratadoSelecionado;
            set { _ContratadoSelecionado = value; notifyPropertyChanged("ContratadoSelecionado"); }
        }

        /// <summary>
        /// The filter methods match events to this day by DtdDataDia and punches by
        /// CdiConBatidaRealClassif, so it must be set before they run.
        /// </summary>
        private itemLstDias _DiaSelecionado;
        public itemLstDias DiaSelecionado
        {
            get => _DiaSelecionado;
            set { _DiaSelecionado = value; notifyPropertyChanged("DiaSelecionado"); }
        }

        private itemLstEventos _EventoPontoSelecionado;
        public itemLstEventos EventoPontoSelecionado
        {
            get => _EventoPontoSelecionado;
            set { _EventoPontoSelecionado = value; notifyPropertyChanged("EventoPontoSelecionado"); }
        }

        private itemLstEventosPxEventosPTrocas _EventoAbonoSelecionado;
        public itemLstEventosPxEventosPTrocas EventoAbonoSelecionado
        {
            get => _EventoAbonoSelecionado;
            set { _EventoAbonoSelecionado = value; notifyPropertyChanged("EventoAbonoSelecionado"); }
        }

        private itemLstEventosPontoxJustifsPonto _JustificativaSelecionado;
        public itemLstEventosPontoxJustifsPonto JustificativaSelecionado
        {
            get => _JustificativaSelecionado;
            set { _JustificativaSelecionado = value; notifyPropertyChanged("JustificativaSelecionado"); }
        }

        private int _CdiMesCorrente;

        /// <summary>
        /// Zero-padded year followed by zero-padded month, e.g. DtiAnoCorrente 987 and
        /// CdiMesCorrente 4 give "098704". It raises no change notification of its own and is sent
        /// as the month key by CarregaMarcacoes.
        /// </summary>
        public string AnoMesSelecionado => DtiAnoCorrente.ToString("0000") + CdiMesCorrente.ToString("00");

        public int CdiMesCorrente
        {
            get => _CdiMesCorrente;
            set { _CdiMesCorrente = value; notifyPropertyChanged("CdiMesCorrente"); }
        }

        private int _DtiAnoCorrente;
        public int DtiAnoCorrente
        {
            get => _DtiAnoCorrente;
            set { _DtiAnoCorrente = value; notifyPropertyChanged("DtiAnoCorrente"); }
        }

        private string _LabelDias;
        public string LabelDias
        {
            get => _LabelDias;
            set { _LabelDias = value; notifyPropertyChanged("LabelDias"); }
        }

        /// <summary>
        /// Starts true, so the first CarregaFilterDias shows only days whose CorFonte is 1.
        /// </summary>
        private bool _btnSomenteDivergencia = true;
        public bool btnSomenteDivergencia
        {
            get => _btnSomenteDivergencia;
            set { _btnSomenteDivergencia = value; notifyPropertyChanged("btnSomenteDivergencia"); }
        }

        private string _JustificativaManual;
        public string JustificativaManual
        {
            get => _JustificativaManual;
            set { _JustificativaManual = value; notifyPropertyChanged("JustificativaManual"); }
        }

        private string _AnexoAbono = "";
        public string AnexoAbono
        {
            get => _AnexoAbono;
            set { _AnexoAbono = value; notifyPropertyChanged("AnexoAbono"); }
        }

        private string _NomeAnexoAbono = "";
        public string NomeAnexoAbono
        {
            get => _NomeAnexoAbono;
            set { _NomeAnexoAbono = value; notifyPropertyChanged("NomeAnexoAbono"); }
        }

        private ImageSource _ImagemAnexoAbono;
        public ImageSource ImagemAnexoAbono
        {
            get => _ImagemAnexoAbono;
            set { _ImagemAnexoAbono = value; notifyPropertyChanged("ImagemAnexoAbono"); }
        }

        /// <summary>
        /// Holds every year and month returned by CarregaMesAno. Like the month list it is cleared
        /// on each successful load.
        /// </summary>
        public ISet<YearMonth> lstAnosMeses { get; } = new HashSet<YearMonth>();
        /// <summary>
        /// The collections are get-only and are refilled with Clear and Add, so the same instances
        /// stay attached to whatever is bound to them.
        /// </summary>
        public ObservableCollection<itemLstContratados> lstContratados { get; } = new ObservableCollection<itemLstContratados>();
        public ObservableCollection<itemLstOcorrenciasMarcacoes> lstOcorrenciasMarcacoes { get; } = new ObservableCollection<itemLstOcorrenciasMarcacoes>();
        public ObservableCollection<itemLstDias> lstDias { get; } = new ObservableCollection<itemLstDias>();
        /// <summary>
        /// Holds the same item objects as lstDias, not copies made by CarregaFilterDias.
        /// </summary>
        public ObservableCollection<itemLstDias> lstFilterDias { get; } = new ObservableCollection<itemLstDias>();
        public ObservableCollection<itemLstEventosPxEventosPTrocas> lstEventosPxEventosPTrocas { get; } = new ObservableCollection<itemLstEventosPxEventosPTrocas>();
        public ObservableCollection<itemLstEventosPontoxJustifsPonto> lstEventosPontoxJustifsPonto { get; } = new ObservableCollection<itemLstEventosPontoxJustifsPonto>();
        public ObservableCollection<itemLstMesAnoCompetencia> lstMesAnoCompetencia { get; } = new ObservableCollection<itemLstMesAnoCompetencia>();
        public ObservableCollection<itemLstBatidas> lstBatidas { get; } = new ObservableCollection<itemLstBatidas>();
        public ObservableCollection<itemLstEventos> lstEventos { get; } = new ObservableCollection<itemLstEventos>();
        /// <summary>
        /// Holds the same objects as lstBatidas, so the DssTipoBatida labels written by
        /// CarregaFilterMarcacoes are also seen through lstBatidas.
        /// </summary>
        public ObservableCollection<itemLstBatidas> lstFilterBatidas { get; } = new ObservableCollection<itemLstBatidas>();
        public ObservableCollection<itemLstEventos> lstFilterEventos { get; } = new ObservableCollection<itemLstEventos>();
        public ObservableCollection<itemLstEventosPxEventosPTrocas> lstFilterEventosPxEventosPTrocas { get; } = new ObservableCollection<itemLstEventosPxEventosPTrocas>();
        public ObservableCollection<itemLstEventosPontoxJustifsPonto> lstFilterEventosPontoxJustifsPonto { get; } = new ObservableCollection<itemLstEventosPontoxJustifsPonto>();
        public ObservableCollection<itemLstOcorrenciasMarcacoes> lstFilterOcorrenciasMarcacoes { get; } = new ObservableCollection<itemLstOcorrenciasMarcacoes>();

        /// <summary>
        /// Both are computed on every read and raise nothing when the filtered lists change;
        /// CarregaFilterMarcacoes raises both by name after it fills its list.
        /// </summary>
        public bool NaoTemMarcacaoDia => lstFilterBatidas.Count == 0;
        public bool NaoTemEventoDia => lstFilterEventos.Count == 0;
        /// <summary>
        /// ExecCalcDiarioAut, ExecCalcMensalAut and ObrigarObservacao are only assigned from a tag
        /// 5 record, so without one they keep their previous values.
        /// </summary>
        public bool ExecCalcDiarioAut { get; set; }
        public bool ConsiderarTomador { get; set; } = false;
        public int IdFolha { get; set; } = 0;
        public int IdCentroCusto { get; set; } = 0;
        public bool ExecCalcMensalAut { get; set; }
        public bool ObrigarObservacao { get; set; }
        public int IdScopeContratadoSelecionado { get; set; } = 0;
        /// <summary>
        /// Private auto-property that serves as the backing store of TipoJustificativa.
        /// </summary>
        private bool _TipoJustificativa { get; set; }
        public bool TipoJustificativa
        {
            get => _TipoJustificativa;
            set { _TipoJustificativa = value; notifyPropertyChanged("TipoJustificativa"); }
        }

        /// <summary>
        /// Returns the value of the first punch, in load order, whose CdiOpcao_AtivarAprovMarc is
        /// nonzero, or 0 if there is none. For punches with 0, 2, 3 it returns 2. It is recomputed
        /// on each read and raises no notification.
        /// </summary>
        public int CdiOpcao_AtivarAprovMarc { get => (lstBatidas.Where(w => w.CdiOpcao_AtivarAprovMarc != 0).Count() > 0 ? lstBatidas.Where(w => w.CdiOpcao_AtivarAprovMarc != 0).FirstOrDefault().CdiOpcao_AtivarAprovMarc : 0); }

        /// <summary>
        /// Assigned only from a tag 7 record in CarregaContratados.
        /// </summary>
        private bool _BancoHorasAtivo;

        public bool BancoHorasAtivo
        {
            get => _BancoHorasAtivo;
            set { _BancoHorasAtivo = value; notifyPropertyChanged("BancoHorasAtivo"); }
        }

        /// <summary>
        /// SaldoAnterior, CreditoMes, DebitoMes, SaldoAtual and HorasExtras hold server text from a
        /// tag 4 record and keep their last values when a load has no such record.
        /// </summary>
        private string _SaldoAnterior;
        public string SaldoAnterior
        {
            get => _SaldoAnterior;
            set { _SaldoAnterior = value; notifyPropertyChanged("SaldoAnterior"); }
        }

        private string _CreditoMes;
        public string CreditoMes
        {
            get => _CreditoMes;
            set { _CreditoMes = value; notifyPropertyChanged("CreditoMes"); }
        }

        private string _DebitoMes;

        public string DebitoMes
        {
            get => _DebitoMes;
            set { _DebitoMes = value; notifyPropertyChanged("DebitoMes"); }
        }

        private string _SaldoAtual;

        public string SaldoAtual
        {
            get => _SaldoAtual;
            set { _SaldoAtual = value; notifyPropertyChanged("SaldoAtual"); }
        }

        private string _HorasExtras;

        public string HorasExtras
        {
            get => _HorasExtras;
            set { _HorasExtras = value; notifyPropertyChanged("HorasExtras"); }
        }

        /// <summary>
        /// Opens the transaction, then sorts the reply rows by tag into people, marking
        /// occurrences, event swaps and event justifications. The same rows also set the flags
        /// ExecCalcDiarioAut, ExecCalcMensalAut, ObrigarObservacao, BancoHorasAtivo and
        /// ConsiderarTomador.
        /// </summary>
        public async Task CarregaContratados()
        {
            // An empty buffer, so this call sends no arguments.
            var buff = new RPCBuffer();

            // The id in the RequestPair and the id in rpcs are the same, and the reply rows are
            // read back through slot 0 of the returned requests.
            var requests = new RequestPair[1]
            {
                new RequestPair(1896153443u, buff),
            };
            var rpcs = new uint[1]
            {
                1896153443u
            };

            // This overload takes a service name and serverContext and returns the new transaction
            // handle as Item2, which the Handle-based overload used by later calls does not
            // return.
            var txnExec = await App.client.simpleTransactionExecute("ApontamentoSimplificado", serverContext, requests, rpcs);
            ExecutionResult resultado = txnExec.Item1;
            // Handle is stored before the result is checked, so it is replaced even when the call
            // fails.
            this.Handle = txnExec.Item2;
            RequestPair[] call_requests = txnExec.Item3;
            string ResultErrorText = txnExec.Item4;

            // On failure the error text is shown and every list and flag keeps its previous
            // contents.
            if (resultado != ExecutionResult.reOK)
            {
                ScreenUtils.showException(ResultErrorText);
                return;
            }

            // Only these four lists are cleared. The values from tags 5, 7 and 8 are overwritten
            // only when those records arrive.
            lstContratados.Clear();
            lstOcorrenciasMarcacoes.Clear();
            lstEventosPxEventosPTrocas.Clear();
            lstEventosPontoxJustifsPonto.Clear();

            // The buffer is walked with first, eof and next. Field 0 of each row picks the target,
            // and rows with any other tag, including 6, are skipped.
            call_requests[0].buffer.first();
            while (!call_requests[0].buffer.eof)
            {
                if (call_requests[0].buffer.fieldAsInt[0] == 1)
                {
                    // Fields 1 to 10 are read unconditionally. Field 11 is read only when the row
                    // has at least 12 fields, and a shorter row gets false for
                    // OplAcessoJustificativaManual.
                    lstContratados.Add(new itemLstContratados
                    {
                        CdiContratado = call_requests[0].buffer.fieldAsInt[1],
                        DssNome = call_requests[0].buffer.fieldAsString[2],
                        CdiModoAdesaoLegalPonto = call_requests[0].buffer.fieldAsInt[3],
                        OplAcessoMarcarAnalisado = call_requests[0].buffer.fieldAsBool[4],
                        OplAcessoAbono = call_requests[0].buffer.fieldAsBool[5],
                        OplAcessoDesfazerAbono = call_requests[0].buffer.fieldAsBool[6],
                        OplAcessoExclusaoMarcacao = call_requests[0].buffer.fieldAsBool[7],
                        OplAcessoInclusaoMarcacao = call_requests[0].buffer.fieldAsBool[8],
                        OplAcessoCalculoDiario = call_requests[0].buffer.fieldAsBool[9],
                        OplAcessoCalculoMensal = call_requests[0].buffer.fieldAsBool[10],
                        OplAcessoJustificativaManual = call_requests[0].buffer.fieldCount >= 12 ? call_requests[0].buffer.fieldAsBool[11] : false
                    });
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 2)
                {
                    lstOcorrenciasMarcacoes.Add(new itemLstOcorrenciasMarcacoes
                    {
                        CdiOcorrenciaMarcacao = call_requests[0].buffer.fieldAsInt[1],
                        D1sOcorrenciaMarcacao = call_requests[0].buffer.fieldAsString[2],
                        OplMotivoInvalidacao = call_requests[0].buffer.fieldAsInt[3],
                        OplMotivoInclusao = call_requests[0].buffer.fieldAsInt[4],
                        OplDesativado = call_requests[0].buffer.fieldAsInt[5]
                    });
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 3)
                {
                    lstEventosPxEventosPTrocas.Add(new itemLstEventosPxEventosPTrocas
                    {
                        CdiEventoPxEventoPTroca = call_requests[0].buffer.fieldAsInt[1],
                        CdiEventoPonto = call_requests[0].buffer.fieldAsInt[2],
                        D1sEventoPonto = call_requests[0].buffer.fieldAsString[3],
                        CdiEventoPontoOrigem = call_requests[0].buffer.fieldAsInt[4]
                    });
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 4)
                {
                    lstEventosPontoxJustifsPonto.Add(new itemLstEventosPontoxJustifsPonto
                    {
                        CdiEventoPontoxJustifPonto = call_requests[0].buffer.fieldAsInt[1],
                        CdiJustificativaPonto = call_requests[0].buffer.fieldAsInt[2],
                        D1sJustificativaPonto = call_requests[0].buffer.fieldAsString[3],
                        CdiEventoPontoOrigem = call_requests[0].buffer.fieldAsInt[4]
                    });
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 5)
                {
                    // A flag is true only when its field exists and equals 1. For example, a row
                    // with 2 fields sets ExecCalcDiarioAut from field 1 and forces the other two
                    // to false.
                    ExecCalcDiarioAut = call_requests[0].buffer.fieldCount > 1 ? (call_requests[0].buffer.fieldAsInt[1] == 1 ? true : false) : false;
                    ExecCalcMensalAut = call_requests[0].buffer.fieldCount > 2 ? (call_requests[0].buffer.fieldAsInt[2] == 1 ? true : false) : false;
                    ObrigarObservacao = call_requests[0].buffer.fieldCount > 3 ? (call_requests[0].buffer.fieldAsInt[3] == 1 ? true : false) : false;
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 7)
                {
                    // The field is read as a bool, unlike the int comparisons used for the tag 5
                    // flags.
                    BancoHorasAtivo = call_requests[0].buffer.fieldAsBool[1];
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 8)
                {
                    ConsiderarTomador = call_requests[0].buffer.fieldAsBool[1];
                }
                call_requests[0].buffer.next();
            }
        }

        /// <summary>
        /// Loads the month list of ContratadoSelecionado and, from a tag 2 row, the year and month
        /// that CarregaMarcacoes will request.
        /// </summary>
        public async Task CarregaMesAno()
        {
            // Throws NullReferenceException when no person is selected.
            int vCdiContratado = ContratadoSelecionado.CdiContratado;

            RPCBuffer rpcBuf1 = new RPCBuffer();
            // The only argument is the person's CdiContratado.
            rpcBuf1.writeIntField(true, vCdiContratado);
            var rpcs = new uint[1]
            {
                1896153439u
            };

            var requests = new RequestPair[1]
            {
                new RequestPair(1896153439u, rpcBuf1)
            };

            // The Handle-based overload returns the result, the requests and the error text as
            // Item1 to Item3.
            var txnExec = await App.client.simpleTransactionExecute(Handle, requests, rpcs);
            ExecutionResult resultado = txnExec.Item1;
            RequestPair[] call_requests = txnExec.Item2;
            string ResultErrorText = txnExec.Item3;

            if (resultado != ExecutionResult.reOK)
            {
                ScreenUtils.showException(ResultErrorText);
                return;
            }

            // The month list and lstAnosMeses are both cleared here, so only the selected
            // person's months remain.
            lstMesAnoCompetencia.Clear();
            lstAnosMeses.Clear();
            call_requests[0].buffer.first();
            while (!call_requests[0].buffer.eof)
            {
                if (call_requests[0].buffer.fieldAsInt[0] == 1)
                {
                    lstMesAnoCompetencia.Add(new itemLstMesAnoCompetencia
                    {
                        DtiAno = call_requests[0].buffer.fieldAsInt[1],
                        CdiMes = call_requests[0].buffer.fieldAsInt[2],
                        D1sMes = call_requests[0].buffer.fieldAsString[3],
                        OplBloqueado = call_requests[0].buffer.fieldAsInt[4]
                    });
                    // The set entry is built from the same fields 1 and 2 as the list item,
                    // truncated to ushort.
                    lstAnosMeses.Add(new YearMonth((ushort)call_requests[0].buffer.fieldAsInt[1], (ushort)call_requests[0].buffer.fieldAsInt[2]));
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 2)
                {
                    // These set AnoMesSelecionado for the next CarregaMarcacoes. Without a tag 2
                    // row, the previous year and month stay in place.
                    DtiAnoCorrente = call_requests[0].buffer.fieldAsInt[1];
                    CdiMesCorrente = call_requests[0].buffer.fieldAsInt[2];
                }
                call_requests[0].buffer.next();
            }
        }

        /// <summary>
        /// Loads the selected person's days, punches, events and bank totals for AnoMesSelecionado,
        /// then marks each day with a summary of its divergent events.
        /// </summary>
        public async Task CarregaMarcacoes()
        {
            int vCdiContratado = ContratadoSelecionado.CdiContratado;
            // The person and the month key are read once, before the await, so later selection
            // changes do not alter this request.
            string vAnoMes = AnoMesSelecionado;

            RPCBuffer rpcBuf1 = new RPCBuffer();
            rpcBuf1.writeIntField(true, vCdiContratado);
            // The month key is sent as the second field, as text such as "098704".
            rpcBuf1.writeStringField(false, vAnoMes);
            var rpcs = new uint[1]
            {
                1896153440u
            };

            var requests = new RequestPair[1]
            {
                new RequestPair(1896153440u,rpcBuf1)
            };

            var txnExec = await App.client.simpleTransactionExecute(Handle, requests, rpcs);
            ExecutionResult resultado = txnExec.Item1;
            RequestPair[] call_requests = txnExec.Item2;
            string ResultErrorText = txnExec.Item3;

            if (resultado != ExecutionResult.reOK)
            {
                ScreenUtils.showException(ResultErrorText);
                return;
            }

            // Only these three lists are cleared. The lookup lists from CarregaContratados are
            // untouched, and the bank totals change only if a tag 4 row arrives.
            lstDias.Clear();
            lstBatidas.Clear();
            lstEventos.Clear();

            call_requests[0].buffer.first();
            while (!call_requests[0].buffer.eof)
            {
                if (call_requests[0].buffer.fieldAsInt[0] == 1)
                {
                    // Day rows may be short: each field falls back to 0, an empty string or
                    // DateTime.Now when fieldCount does not reach it. For example, an 8-field row
                    // leaves all twelve Batida_ fields empty and CorFonte 0, so CarregaFilterDias
                    // hides that day while btnSomenteDivergencia is true.
                    lstDias.Add(new itemLstDias
                    {
                        CdiConBatidaRealClassif = call_requests[0].buffer.fieldCount > 1 ? call_requests[0].buffer.fieldAsInt[1] : 0,
                        DtdDataDia = call_requests[0].buffer.fieldCount > 2 ? call_requests[0].buffer.fieldAsDateTime[2] : System.DateTime.Now,
                        OplModificadoManualmente = call_requests[0].buffer.fieldCount > 3 ? call_requests[0].buffer.fieldAsInt[3] : 0,
                        CdiTipoDiaPonto = call_requests[0].buffer.fieldCount > 4 ? call_requests[0].buffer.fieldAsInt[4] : 0,
                        D1sTipoDiaPonto = call_requests[0].buffer.fieldCount > 5 ? call_requests[0].buffer.fieldAsString[5] : "",
                        CdiJornada = call_requests[0].buffer.fieldCount > 6 ? call_requests[0].buffer.fieldAsInt[6] : 0,
                        D1sJornada = call_requests[0].buffer.fieldCount > 7 ? call_requests[0].buffer.fieldAsString[7] : "",
                        Batida_01 = call_requests[0].buffer.fieldCount > 8 ? call_requests[0].buffer.fieldAsString[8] : "",
                        Batida_02 = call_requests[0].buffer.fieldCount > 9 ? call_requests[0].buffer.fieldAsString[9] : "",
                        Batida_03 = call_requests[0].buffer.fieldCount > 10 ? call_requests[0].buffer.fieldAsString[10] : "",
                        Batida_04 = call_requests[0].buffer.fieldCount > 11 ? call_requests[0].buffer.fieldAsString[11] : "",
                        Batida_05 = call_requests[0].buffer.fieldCount > 12 ? call_requests[0].buffer.fieldAsString[12] : "",
                        Batida_06 = call_requests[0].buffer.fieldCount > 13 ? call_requests[0].buffer.fieldAsString[13] : "",
                        Batida_07 = call_requests[0].buffer.fieldCount > 14 ? call_requests[0].buffer.fieldAsString[14] : "",
                        Batida_08 = call_requests[0].buffer.fieldCount > 15 ? call_requests[0].buffer.fieldAsString[15] : "",
                        Batida_09 = call_requests[0].buffer.fieldCount > 16 ? call_requests[0].buffer.fieldAsString[16] : "",
                        Batida_10 = call_requests[0].buffer.fieldCount > 17 ? call_requests[0].buffer.fieldAsString[17] : "",
                        Batida_11 = call_requests[0].buffer.fieldCount > 18 ? call_requests[0].buffer.fieldAsString[18] : "",
                        Batida_12 = call_requests[0].buffer.fieldCount > 19 ? call_requests[0].buffer.fieldAsString[19] : "",
                        CorFonte = call_requests[0].buffer.fieldCount > 20 ? call_requests[0].buffer.fieldAsInt[20] : 0,
                        TemDivergencia = call_requests[0].buffer.fieldCount > 21 ? call_requests[0].buffer.fieldAsInt[21] : 0,
                        CdiHorario = call_requests[0].buffer.fieldCount > 22 ? call_requests[0].buffer.fieldAsInt[22] : 0,
                        DssHorario = call_requests[0].buffer.fieldCount > 23 ? call_requests[0].buffer.fieldAsString[23] : "",
                        CorFundo = call_requests[0].buffer.fieldCount > 24 ? call_requests[0].buffer.fieldAsInt[24] : 0,
                        CdiSituacao = call_requests[0].buffer.fieldCount > 25 ? call_requests[0].buffer.fieldAsInt[25] : 0,
                        DssEventoDivergente = ""
                    });
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 2)
                {
                    // Punch rows must have at least 15 fields. CdiConBatidaRealClassif in field 2
                    // ties the punch to its day in lstDias.
                    lstBatidas.Add(new itemLstBatidas
                    {
                        CdiConBatidaRealClassifIt = call_requests[0].buffer.fieldAsInt[1],
                        CdiConBatidaRealClassif = call_requests[0].buffer.fieldAsInt[2],
                        HrdBatidaHoraMinuto = call_requests[0].buffer.fieldAsString[3],
                        CdiOrigemBatidaPonto = call_requests[0].buffer.fieldAsInt[4],
                        CdiStatusMarcacao = call_requests[0].buffer.fieldAsInt[5],
                        DssMotivoLancamento = call_requests[0].buffer.fieldAsString[6],
                        DssMotivoStatusMarcacao = call_requests[0].buffer.fieldAsString[7],
                        CdiUsuario_Lancamento = call_requests[0].buffer.fieldAsInt[8],
                        CdiUsuario_StatusMarcacao = call_requests[0].buffer.fieldAsInt[9],
                        CdiOcorrenciaMarcacao = call_requests[0].buffer.fieldAsInt[10],
                        ModoAdesaoLegalPonto = call_requests[0].buffer.fieldAsInt[11],
                        CdiOpcao_AtivarAprovMarc = call_requests[0].buffer.fieldAsInt[12],
                        CdiHorario = call_requests[0].buffer.fieldAsInt[13],
                        StatusDia = call_requests[0].buffer.fieldAsInt[14],
                        DssTipoBatida = ""
                    });
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 3)
                {
                    // Event rows are matched to their day by the DateTime in field 2. Field 13 is
                    // optional, and the accessibility text is built from the same field 5 as
                    // QtnEventoPonto_Jus.
                    lstEventos.Add(new itemLstEventos
                    {
                        CdiConRCDiaPontoEvento = call_requests[0].buffer.fieldAsInt[1],
                        DtdDataDia = call_requests[0].buffer.fieldAsDateTime[2],
                        CdiEventoPonto = call_requests[0].buffer.fieldAsInt[3],
                        D1sEventoPonto = call_requests[0].buffer.fieldAsString[4],
                        QtnEventoPonto_Jus = call_requests[0].buffer.fieldAsString[5],
                        OplAnalisado = call_requests[0].buffer.fieldAsInt[6],
                        CdiJustificativaPonto = call_requests[0].buffer.fieldAsInt[7],
                        D1sJustificativaPonto = call_requests[0].buffer.fieldAsString[8],
                        DsbJustificativaManual = call_requests[0].buffer.fieldAsString[9],
                        CdiStatusRegularizacao = call_requests[0].buffer.fieldAsInt[10],
                        CorFonte = call_requests[0].buffer.fieldAsInt[11],
                        TamanhoAnexo = call_requests[0].buffer.fieldAsInt[12],
                        QtnEventoPonto_JusForAccessibility = App.GetHoraMinutoForAccessibility("", call_requests[0].buffer.fieldAsString[5]),
                        DsbJustificativaManualImagem = call_requests[0].buffer.fieldCount > 13 ? call_requests[0].buffer.fieldAsString[13] : ""
                    });
                }
                else if (call_requests[0].buffer.fieldAsInt[0] == 4)
                {
                    // The five totals are kept as the server's text, with no parsing.
                    SaldoAnterior = call_requests[0].buffer.fieldAsString[1];
                    CreditoMes = call_requests[0].buffer.fieldAsString[2];
                    DebitoMes = call_requests[0].buffer.fieldAsString[3];
                    SaldoAtual = call_requests[0].buffer.fieldAsString[4];
                    HorasExtras = call_requests[0].buffer.fieldAsString[5];
                }
                call_requests[0].buffer.next();
            }

            // For each day, the events on the same date (exact DateTime equality, time included)
            // with CorFonte 1 are counted. None leaves DssEventoDivergente empty, one copies its
            // D1sEventoPonto, and two or more give the localized "Multiplos" text.
            foreach (itemLstDias dia in lstDias)
            {
                List<itemLstEventos> lstDivergencias = new List<itemLstEventos>();
                lstDivergencias = (List<itemLstEventos>)lstEventos.Where(w => w.DtdDataDia == dia.DtdDataDia && w.CorFonte == 1).ToList();

                if (lstDivergencias.Count() == 1)
                {
                    dia.DssEventoDivergente = lstDivergencias[0].D1sEventoPonto;
                }

                if (lstDivergencias.Count() > 1)
                {
                    dia.DssEventoDivergente = LocalizationExtension.getDisplayString("Multiplos");
                }
            }
        }

        /// <summary>
        /// Rebuilds lstFilterEventos from the events whose DtdDataDia equals the selected day's. It
        /// raises no NaoTemEventoDia change itself, so it should run before CarregaFilterMarcacoes,
        /// whose notification then reflects the new list.
        /// </summary>
        public void CarregaFilterEventos()
        {
            lstFilterEventos.Clear();

            foreach (itemLstEventos eve in lstEventos.Where(w => w.DtdDataDia == this.DiaSelecionado.DtdDataDia))
            {
                lstFilterEventos.Add(eve);
            }
        }

        /// <summary>
        /// Rebuilds lstFilterBatidas with the punches of the selected day, in load order, and gives
        /// each an entry or exit label.
        /// </summary>
        public void CarregaFilterMarcacoes()
        {
            lstFilterBatidas.Clear();

            // i counts the punches from 1 and ii counts the pairs. The pair number rises after
            // every even punch, so five punches get Entry 1, Exit 1, Entry 2, Exit 2, Entry 3.
            int i = 1;
            int ii = 1;

            foreach (itemLstBatidas batida in lstBatidas.Where(w => w.CdiConBatidaRealClassif == this.DiaSelecionado.CdiConBatidaRealClassif))
            {
                // The label is written onto the shared punch object, so it replaces any label from
                // an earlier day or call.
                batida.DssTipoBatida = (i % 2 == 0 ? LocalizationExtension.getDisplayString("TimesheetExit") : LocalizationExtension.getDisplayString("TimesheetEntry")) + " " + ii.ToString();
                lstFilterBatidas.Add(batida);

                if (i % 2 == 0)
                    ii += 1;

                i += 1;
            }

            notifyPropertyChanged("NaoTemMarcacaoDia");
            notifyPropertyChanged("NaoTemEventoDia");
        }

        /// <summary>
        /// Rebuilds lstFilterDias and LabelDias from lstDias according to btnSomenteDivergencia.
        /// </summary>
        public void CarregaFilterDias()
        {
            lstFilterDias.Clear();

            // The label is the uppercased localized "DiasIrregularidades" when only divergent days
            // are shown, and "Apontamento" otherwise.
            this.LabelDias = btnSomenteDivergencia ? LocalizationExtension.getDisplayString("DiasIrregularidades").ToUpper() : LocalizationExtension.getDisplayString("Apontamento").ToUpper();

            // When btnSomenteDivergencia is false every day passes. When it is true, only days
            // with CorFonte 1 pass.
            foreach (itemLstDias dia in lstDias.Where(w => w.CorFonte == 1 || btnSomenteDivergencia == false))
            {
                lstFilterDias.Add(dia);
            }
        }
    }

    /// <summary>
    /// One day of the month. CdiConBatidaRealClassif links it to its punches and DtdDataDia links
    /// it to its events.
    /// </summary>
    public class itemLstDias
    {
        public int CdiConBatidaRealClassif { get; set; }
        public DateTime DtdDataDia { get; set; }
        public int OplModificadoManualmente { get; set; }
        public int CdiTipoDiaPonto { get; set; }
        public string D1sTipoDiaPonto { get; set; }
        public int CdiJornada { get; set; }
        public string D1sJornada { get; set; }
        public string Batida_01 { get; set; }
        public string Batida_02 { get; set; }
        public string Batida_03 { get; set; }
        public string Batida_04 { get; set; }
        public string Batida_05 { get; set; }
        public string Batida_06 { get; set; }
        public string Batida_07 { get; set; }
        public string Batida_08 { get; set; }
        public string Batida_09 { get; set; }
        public string Batida_10 { get; set; }
        public string Batida_11 { get; set; }
        public string Batida_12 { get; set; }
        public int CorFonte { get; set; }
        public int TemDivergencia { get; set; }
        public int CdiHorario { get; set; }
        public string DssHorario { get; set; }
        public int CorFundo { get; set; }
        /// <summary>
        /// The colour depends only on CorFonte. Codes 1 to 4 map to the colours named inline, and
        /// any other value keeps the initial black.
        /// </summary>
        public Color CorFundoFormat
        {
            get
            {
                Color corRetorno = Color.FromHex("000000"); // Preto

                switch (CorFonte)
                {
                    case 1:  // Vermelho
                        corRetorno = Color.FromHex("FF0000");
                        break;
                    case 2:  // Azul
                        corRetorno = Color.FromHex("0000FF");
                        break;
                    case 3:  //Laranja
                        corRetorno = Color.FromHex("FF6600");
                        break;
                    case 4:  //Verde
                        corRetorno = Color.FromHex("009900");
                        break;
                    default:
                        break;
                }
                return corRetorno;
            }
        }
        public int CdiSituacao { get; set; }
        public string DssEventoDivergente { get; set; }
    }

    /// <summary>
    /// One person, together with the per-action access flags that came in the same tag 1 row.
    /// </summary>
    public class itemLstContratados
    {
        public int CdiContratado { get; set; }
        public string DssNome { get; set; }
        public int CdiModoAdesaoLegalPonto { get; set; }
        public bool OplAcessoMarcarAnalisado { get; set; }
        public bool OplAcessoAbono { get; set; }
        public bool OplAcessoDesfazerAbono { get; set; }
        public bool OplAcessoExclusaoMarcacao { get; set; }
        public bool OplAcessoInclusaoMarcacao { get; set; }
        public bool OplAcessoCalculoDiario { get; set; }
        public bool OplAcessoCalculoMensal { get; set; }
        public bool OplAcessoJustificativaManual { get; set; }
    }
    /// <summary>
    /// The three Opl members hold the server's int values as they arrive, not booleans.
    /// </summary>
    public class itemLstOcorrenciasMarcacoes
    {
        public int CdiOcorrenciaMarcacao { get; set; }
        public string D1sOcorrenciaMarcacao { get; set; }
        public int OplMotivoInvalidacao { get; set; }
        public int OplMotivoInclusao { get; set; }
        public int OplDesativado { get; set; }
    }

    /// <summary>
    /// One punch of the month, loaded in CarregaMarcacoes; the last three members are set by the
    /// insert and delete screens.
    /// </summary>
    public class itemLstBatidas : BaseViewModel
    {
        public int CdiConBatidaRealClassifIt { get; set; }
        public int CdiConBatidaRealClassif { get; set; }
        public string HrdBatidaHoraMinuto { get; set; }
        public int CdiOrigemBatidaPonto { get; set; }
        public int CdiStatusMarcacao { get; set; }
        public string DssMotivoLancamento { get; set; }
        public string DssMotivoStatusMarcacao { get; set; }
        public int CdiUsuario_Lancamento { get; set; }
        public int CdiUsuario_StatusMarcacao { get; set; }
        public int CdiOcorrenciaMarcacao { get; set; }
        public int ModoAdesaoLegalPonto { get; set; }
        public int CdiOpcao_AtivarAprovMarc { get; set; }
        public int CdiHorario { get; set; }
        public int StatusDia { get; set; }
        public string DssTipoBatida { get; set; }
        public bool OplAdicionarBatida { get; set; }
        public string DssTextoLabelOCorrenciaMarcacao { get; set; }
        /// <summary>
        /// Only BatidaInvalida raises a change notification. The other members change without one.
        /// </summary>
        bool _BatidaInvalida;
        public bool BatidaInvalida
        {
            get => _BatidaInvalida;
            set { _BatidaInvalida = value; notifyPropertyChanged("BatidaInvalida"); }
        }
    }

    /// <summary>
    /// One time event of the month, loaded in CarregaMarcacoes and matched to its day by DtdDataDia.
    /// </summary>
    public class itemLstEventos
    {
        public int CdiConRCDiaPontoEvento { get; set; }
        public DateTime DtdDataDia { get; set; }
        public int CdiEventoPonto { get; set; }
        public string D1sEventoPonto { get; set; }
        public string QtnEventoPonto_Jus { get; set; }
        public string QtnEventoPonto_JusForAccessibility { get; set; }
        public int OplAnalisado { get; set; }
        public int CdiJustificativaPonto { get; set; }
        public string D1sJustificativaPonto { get; set; }
        public string DsbJustificativaManual { get; set; }
        public string DsbJustificativaManualImagem { get; set; }
        public int CdiStatusRegularizacao { get; set; }
        public int CorFonte { get; set; }
        public int TamanhoAnexo { get; set; }
        /// <summary>
        /// The same CorFonte colour codes as the days.
        /// </summary>
        public Color CorFundoFormat => new itemLstDias { CorFonte = CorFonte }.CorFundoFormat;
    }
}
