/*
 * Runs one workforce-schedule screen: it opens a server transaction, loads day types, the selected
 * teams, a month's period data and a flat record stream into observable collections, and sends
 * edits, swaps, undo, approval and save requests back. Every call goes through the handle that
 * CreateServerClass stores in Geral.Hwd, so CreateServerClass must run first and
 * DestroyServerClass last. CarregaEquipesContratados fills Geral.ContratadoSelecionado and
 * LstEquipesSelecionadas, which CarregaPeriodicidade, CarregaEscopo and the pending/save calls
 * then read. The write methods read ItemCellSelecionado and, on success, reload everything through
 * CarregaEscopo. On a server error most methods show the message and return with the collections
 * untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Helpers;
using Xamarin.Forms;

namespace BeldaLor.Pages.Workforce
{
    /// <summary>
    /// Every request method follows the same pattern: it fills an RPCBuffer, sends it as the single
    /// request of simpleTransactionExecute under one request id, and checks the result for reOK
    /// before it reads res.rp[0].buffer.
    /// </summary>
    public class UserPanelWFMViewModel : BaseViewModel
    {        
        #region Propriedades e Coleções
        /// <summary>
        /// Shared by all calls: the transaction handle, the context passed to the constructor, and
        /// the contracted id that the server returns in CarregaEquipesContratados.
        /// </summary>
        public ItemGeral Geral { get; set; } = new ItemGeral();
        /// <summary>
        /// Filled by CarregaPeriodicidade. Its CdiMes setter raises the change notifications for
        /// the whole month header.
        /// </summary>
        public ItemSelecionado Selecionado { get; set; } = new ItemSelecionado();
        /// <summary>
        /// These are public fields, not properties. Each one that is loaded here is cleared only
        /// after a successful response and then refilled, so a failed call leaves the previous
        /// contents on screen.
        /// </summary>
        public ObservableCollection<ItemLstSolicitacoesFolga> LstSolicitacoesFolga = new ObservableCollection<ItemLstSolicitacoesFolga>();
        public ObservableCollection<ItemLstTiposDias> LstTiposDias = new ObservableCollection<ItemLstTiposDias>();
        public ObservableCollection<ItemLstEquipesSelecionadas> LstEquipesSelecionadas = new ObservableCollection<ItemLstEquipesSelecionadas>();
        public ObservableCollection<ItemLstUnidadesControles> LstUnidadesControles = new ObservableCollection<ItemLstUnidadesControles>();
        public ObservableCollection<ItemLstEquipes> LstEquipes = new ObservableCollection<ItemLstEquipes>();
        public ObservableCollection<ItemLstContratados> LstContratados = new ObservableCollection<ItemLstContratados>();
        public ObservableCollection<ItemLstDatas> LstDatas = new ObservableCollection<ItemLstDatas>();
        public ObservableCollection<ItemLstOcorrencias> LstOcorrencias = new ObservableCollection<ItemLstOcorrencias>();
        public ObservableCollection<ItemLstFolgasOcorrenciasDia> LstFolgasOcorrenciasDia = new ObservableCollection<ItemLstFolgasOcorrenciasDia>();
        public ObservableCollection<ItemLstContratadosFolgasDia> LstContratadosFolgasDia = new ObservableCollection<ItemLstContratadosFolgasDia>();
        public ObservableCollection<ItemLstDatasDisponiveisTroca> LstDatasDisponiveisTroca = new ObservableCollection<ItemLstDatasDisponiveisTroca>();
        public ObservableCollection<ItemLstAprovacoes> LstAprovacoes = new ObservableCollection<ItemLstAprovacoes>();
        #endregion

        #region Construtor
        /// <summary>
        /// Only stores the context. No server work happens until CreateServerClass is awaited.
        /// </summary>
        public UserPanelWFMViewModel(string pSeverContext)
        {
            // Read later by CreateServerClass when it opens the transaction.
            Geral.SeverContext = pSeverContext;
        }
        #endregion

        #region Propriedades com metodos Get/Set
        /// <summary>
        /// The calendar cell that GravaTipoDiaTrab, GravaTipoDia, TrocarFolga and
        /// DesfazerSolicitacao read its team, contracted, date, form and item ids from. It must be
        /// set before any of them is called.
        /// </summary>
        public ItemLstDatas ItemCellSelecionado { get; set; }
        public ItemSolicitacaoTrocaFolga SolicitacaoTrocaFolga { get; set; }
        #endregion

        #region Servidor
        /// <summary>
        /// Opens the "WorkforceEscalaTrabalho" transaction in the stored context. The returned
        /// handle in Geral.Hwd is passed to every later request.
        /// </summary>
        public async Task CreateServerClass()
        {
            Geral.Hwd = await App.client.transactionCreate("WorkforceEscalaTrabalho", Geral.SeverContext);
        }

        /// <summary>
        /// Ends the transaction whose handle is in Geral.Hwd. Requests made afterwards still carry
        /// that handle.
        /// </summary>
        public void DestroyServerClass()
        {
            App.client.transactionTerminate(Geral.Hwd);
        }

        /// <summary>
        /// Sends an empty buffer and maps each returned record, columns 0 to 6 in order, onto one
        /// ItemLstTiposDias. The list is cleared only after the success check.
        /// </summary>
        public async Task CarregaTiposDias()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                RequestPair[] req = { new RequestPair(0x710500F1, Buf) };
                uint[] ids = { 0x710500F1 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }

                LstTiposDias.Clear();
                foreach (var item in res.rp[0].buffer)
                {
                    LstTiposDias.Add(new ItemLstTiposDias { IdTipoDia = item[0].asInteger, DssTipoDia = item[1].asString, SiglaTipoDia = item[2].asString, OplDiaTrabalhado = item[3].asBoolean, OplDiaFolga = item[4].asBoolean, OplSolicTrab = item[5].asBoolean, OplSolicFolga = item[6].asBoolean });
                }
            }
        }
        /// <summary>
        /// The response puts the contracted id in its first record and one team id in each later
        /// record. For example, records [42], [7], [9] give ContratadoSelecionado = 42 and teams 7
        /// and 9.
        /// </summary>
        public async Task CarregaEquipesContratados()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                RequestPair[] req = { new RequestPair(0x710500FF, Buf) };
                uint[] ids = { 0x710500FF };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }

                // Cleared before the loop, so the team list reflects only this response.
                // CarregaPeriodicidade sends exactly these teams.
                LstEquipesSelecionadas.Clear();
                foreach (var item in res.rp[0].buffer)
                {
                    // Record 0 is not a team: its first column is the contracted id that
                    // CarregaEscopo compares against and that the pending/save calls send.
                    if (item.recordIndex == 0)
                    {
                        Geral.ContratadoSelecionado = item[0].asInteger;
                        continue;
                    }
                    LstEquipesSelecionadas.Add(new ItemLstEquipesSelecionadas { IdEquipe = item[0].asInteger });                   
                }
            }
        }
        /// <summary>
        /// The first write argument is true where a new group of fields begins and false for fields
        /// that continue it. Month and year form one group, and each selected team id follows as a
        /// group of its own.
        /// </summary>
        public async Task CarregaPeriodicidade(int Mes, int Ano)
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, Mes);
                Buf.writeIntField(false, Ano);
                foreach (var item in LstEquipesSelecionadas)
                {
                    // Team ids go out as strings, one group per team. With no selected teams, only
                    // the month/year group is sent.
                    Buf.writeStringField(true, item.IdEquipe.ToString());
                }

                RequestPair[] req = { new RequestPair(0x710500E3, Buf) };
                uint[] ids = { 0x710500E3 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }
                
                // Every record overwrites the same Selecionado, so the last record wins. With no
                // records, Selecionado keeps its old values but the scope is still reloaded.
                foreach (var item in res.rp[0].buffer)
                {                                        
                    Selecionado.D1sMes = item[1].asString;
                    Selecionado.DtiAno = item[2].asInteger;
                    Selecionado.DtdApuracaoWFMInicio = item[3].asDateTime;
                    Selecionado.DtdApuracaoWFMFim = item[4].asDateTime;
                    Selecionado.CdiPeriodicidade = item[5].asInteger;
                    Selecionado.CdiPeriodicidadeMin = item[6].asInteger;
                    Selecionado.CdiPeriodicidadeMax = item[7].asInteger;
                    // CdiMes is assigned last because its setter raises the notifications for all
                    // the plain properties above. Assigned first, the bindings would read the
                    // previous month's values.
                    Selecionado.CdiMes = item[0].asInteger;
                }
                // Reached only on success, so the calendar is reloaded for the period just
                // fetched.
                await CarregaEscopo();
            }
        }
        /// <summary>
        /// The response is one flat stream in which column 0 tags each record: 0 unit, 1 team, 3
        /// contracted, 4 day, 21 day-off request. Other tags are ignored. Children are linked to
        /// the most recent parent seen before them, so the server must send each unit before its
        /// teams, each team before its contracted people, and each contracted person before their
        /// days.
        /// </summary>
        public async Task CarregaEscopo()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, 0);

                RequestPair[] req = { new RequestPair(0x710500E1, Buf) };
                uint[] ids = { 0x710500E1 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }

                // These running ids carry the parent of each following record. A child that
                // arrives before any parent is linked to 0.
                int IdUnidade = 0;
                int IdEquipe = 0;
                int IdContratado = 0;
                int QtdQuadroPessoaWFMItem = 0;
                int CodFormWF = 0;

                LstUnidadesControles.Clear();
                LstEquipes.Clear();
                LstContratados.Clear();
                LstDatas.Clear();
                LstOcorrencias.Clear();
                LstSolicitacoesFolga.Clear();
                foreach (var item in res.rp[0].buffer)
                {
                    switch (item[0].asInteger)
                    {
                        // Besides the unit id, the unit record supplies the form id that every
                        // following day record copies into CdiFormularioWF.
                        case 0:
                            IdUnidade = item[1].asInteger;
                            CodFormWF = item[6].asInteger;
                            LstUnidadesControles.Add(new ItemLstUnidadesControles { IdUnidade = IdUnidade, DssUnidade = item[2].asString, Plano = item[3].asString, CdiOpcao_MotivoLancFolga = item[4].asInteger, CdiOpcao_ObrigarMotFolga = item[5].asInteger, CdiFormularioWF = CodFormWF, CdiCodEtapa = item[7].asInteger});
                            break;
                        case 1:
                            IdEquipe = item[1].asInteger;
                            LstEquipes.Add(new ItemLstEquipes { IdUnidade = IdUnidade, IdEquipe = IdEquipe, DssEquipe = item[2].asString, DssTurno = item[3].asString, HrdHorasInicio = item[4].asString, HrdHorasFim = item[5].asString });
                            break;
                        case 3:
                            IdContratado = item[1].asInteger;
                            // OutrosContratados is true for everyone except
                            // Geral.ContratadoSelecionado, which stays 0 until
                            // CarregaEquipesContratados has run.
                            LstContratados.Add(new ItemLstContratados { IdEquipe = IdEquipe, IdContratado = IdContratado,DssNome = item[10].asString, OutrosContratados = (IdContratado != Geral.ContratadoSelecionado)});
                            break;
                        // The cell label and work flag default to columns 3 and 2. Column 22 above
                        // 1 overrides them first; otherwise a column 9 value of 1, 2 or 3
                        // overrides them. Example: column 22 = 2 and column 23 = "abcdef" give the
                        // label "ABC" and a non-work day.
                        case 4:
                            var t1 = item[3].asString;
                            var t2 = item[2].asBoolean;

                            if (item[22].asInteger > 1)
                            {
                                // Takes the first three characters of column 23, so that column is
                                // expected to hold at least three.
                                t1 = item[23].asString.Substring(0, 3).ToUpper();
                                t2 = false;
                            }
                            else if (item[9].asInteger == 1 | item[9].asInteger == 2 | item[9].asInteger == 3)
                            {
                                t1 = item[11].asString;
                                t2 = (item[9].asInteger == 1);
                            }
                            // This item id is stored on the day and on its occurrences, linking
                            // the two lists.
                            QtdQuadroPessoaWFMItem = item[8].asInteger;

                            LstDatas.Add(new ItemLstDatas { IdEquipe = IdEquipe, IdContratado = IdContratado, CdiFormularioWF = CodFormWF, DataDia = item[1].asDateTime, OplDiaTrabalho = t2, SiglaTipoDia = t1, CdiQuadroPessoaWFMItem = QtdQuadroPessoaWFMItem, CdiSituacaoDia = item[22].asInteger, CdiTipoDia = item[29].asInteger });

                            // Column 33 counts the occurrence pairs, which start at column 37 as
                            // id, description. Pair i sits at 37 + 2i and 38 + 2i, so a count of 2
                            // reads columns 37/38 and 39/40. Pairs whose id is 0 are skipped.
                            if (item[33].asInteger >0)
                            {
                                var ix = 0;
                                for (var i = 0; i < item[33].asInteger; i++, ix += 2)
                                {                                    
                                    if (item[ix + 37].asInteger > 0)
                                    {
                                        LstOcorrencias.Add(new ItemLstOcorrencias { CdiQuadroPessoaWFMItem = QtdQuadroPessoaWFMItem, CdiCriterioEleicaoWFM = item[ix + 37].asInteger, D1sCriterioEleicaoWFM = item[ix + 38].asString });
                                    }                                    
                                }
                            }                            

                            break;
                        case 21:
                            // Day-off requests are not linked to the running ids. Each record
                            // carries its own contracted id and date, and CdiLogTransacao is what
                            // AprovaReprovaSolicitacoesTrocas later sends.
                            LstSolicitacoesFolga.Add(new ItemLstSolicitacoesFolga { CdiContratado = item[1].asInteger, DtdData = item[2].asDateTime, CdiTipoDiaWFM = item[3].asInteger, D1sTipoDiaWFM = item[4].asString, D1sSiglaTipoDiaWFM = item[5].asString, CdiStatusWFM = item[6].asInteger, CdiLogTransacao = item[7].asInteger, DssMotivo = item[8].asString });
                            break;                        
                    }
                }
            }
        }
        /// <summary>
        /// Sends one group: team, contracted, the cell date twice as both date fields, day type,
        /// reason and form id. The layout is identical to GravaTipoDia; only the request id
        /// differs. On success the whole scope is reloaded.
        /// </summary>
        public async Task GravaTipoDiaTrab(int IdTipoDia, string Motivo)
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, ItemCellSelecionado.IdEquipe);
                Buf.writeIntField(false, ItemCellSelecionado.IdContratado);
                Buf.writeDateTimeField(false, ItemCellSelecionado.DataDia);
                Buf.writeDateTimeField(false, ItemCellSelecionado.DataDia);
                Buf.writeIntField(false, IdTipoDia);
                Buf.writeStringField(false, Motivo);
                Buf.writeIntField(false, ItemCellSelecionado.CdiFormularioWF);

                RequestPair[] req = { new RequestPair(0x7105019B, Buf) };
                uint[] ids = { 0x7105019B };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }

                await CarregaEscopo();
            }
        }
        /// <summary>
        /// Same payload as GravaTipoDiaTrab under a different request id, followed by the same
        /// reload.
        /// </summary>
        public async Task GravaTipoDia(int IdTipoDia, string Motivo)
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, ItemCellSelecionado.IdEquipe);
                Buf.writeIntField(false, ItemCellSelecionado.IdContratado);
                Buf.writeDateTimeField(false, ItemCellSelecionado.DataDia);
                Buf.writeDateTimeField(false, ItemCellSelecionado.DataDia);
                Buf.writeIntField(false, IdTipoDia);
                Buf.writeStringField(false, Motivo);
                Buf.writeIntField(false, ItemCellSelecionado.CdiFormularioWF);

                RequestPair[] req = { new RequestPair(0x71050103, Buf) };
                uint[] ids = { 0x71050103 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }

                await CarregaEscopo();
            }
        }
        /// <summary>
        /// A header group (team, reason, form) is followed by four groups of contracted, date,
        /// integer code and flag: the selected person on the cell date (3, true), the selected
        /// person on the swap date (1, true), the other person on the cell date (1, false), and the
        /// other person on the swap date (3, false).
        /// </summary>
        public async Task TrocarFolga(ItemSolicitacaoTrocaFolga TrocaFolga)
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, ItemCellSelecionado.IdEquipe);
                Buf.writeStringField(false, TrocaFolga.DssMotivo);
                Buf.writeIntField(false, ItemCellSelecionado.CdiFormularioWF);
                Buf.writeIntField(true, ItemCellSelecionado.IdContratado);
                Buf.writeDateTimeField(false, ItemCellSelecionado.DataDia);
                Buf.writeIntField(false, 3);
                Buf.writeBoolField(false, true);
                Buf.writeIntField(true, ItemCellSelecionado.IdContratado);
                Buf.writeDateTimeField(false, TrocaFolga.DtdTrabalhoTroca);
                Buf.writeIntField(false, 1);
                Buf.writeBoolField(false, true);
                Buf.writeIntField(true, TrocaFolga.CdiContratadoTroca);
                Buf.writeDateTimeField(false, ItemCellSelecionado.DataDia);
                Buf.writeIntField(false, 1);
                Buf.writeBoolField(false, false);
                Buf.writeIntField(true, TrocaFolga.CdiContratadoTroca);
                Buf.writeDateTimeField(false, TrocaFolga.DtdTrabalhoTroca);
                Buf.writeIntField(false, 3);
                Buf.writeBoolField(false, false);

                RequestPair[] req = { new RequestPair(0x710501B2, Buf) };
                uint[] ids = { 0x710501B2 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }

                await CarregaEscopo();
            }
        }
        /// <summary>
        /// Identifies the entry by the cell's CdiQuadroPessoaWFMItem plus its contracted id, then
        /// reloads the scope on success.
        /// </summary>
        public async Task DesfazerSolicitacao()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, ItemCellSelecionado.CdiQuadroPessoaWFMItem);
                Buf.writeIntField(false, ItemCellSelecionado.IdContratado);

                RequestPair[] req = { new RequestPair(0x71050102, Buf) };
                uint[] ids = { 0x71050102 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return;
                }

                await CarregaEscopo();
            }            
        }

        /// <summary>
        /// Returns the first integer field of the response. On failure it shows the error and
        /// returns -1 instead.
        /// </summary>
        public async Task<int> VerificarItensPendentes()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, Geral.ContratadoSelecionado);                

                RequestPair[] req = { new RequestPair(0x70050020, Buf) };
                uint[] ids = { 0x70050020 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return -1;
                }

                return res.rp[0].buffer.fieldAsInt[0];
            }
        }

        /// <summary>
        /// Sends the contracted id from Geral. Returns false after showing the error on failure,
        /// and true otherwise.
        /// </summary>
        public async Task<bool> DescartaItensPendentes()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, Geral.ContratadoSelecionado);

                RequestPair[] req = { new RequestPair(0x710501BA, Buf) };
                uint[] ids = { 0x710501BA };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// CdiLogTransacao comes from an ItemLstSolicitacoesFolga entry, and Aprovacao true
        /// approves while false rejects. Unlike the cell edits, this does not reload the scope.
        /// </summary>
        public async Task<bool> AprovaReprovaSolicitacoesTrocas(int CdiLogTransacao, bool Aprovacao)
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, CdiLogTransacao);
                Buf.writeBoolField(false, Aprovacao);

                RequestPair[] req = { new RequestPair(0x710501C4, Buf) };
                uint[] ids = { 0x710501C4 };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(res.errMsg);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The only request here that shows nothing on failure: it hands the server message back to
        /// the caller. On success the message is an empty string.
        /// </summary>
        public async Task<(bool resultado, string Mens)> Salvar()
        {
            using (RPCBuffer Buf = new RPCBuffer())
            {
                Buf.writeIntField(true, Geral.ContratadoSelecionado);

                RequestPair[] req = { new RequestPair(0x7105019C, Buf) };
                uint[] ids = { 0x7105019C };
                (ExecutionResult exr, RequestPair[] rp, string errMsg) res = await App.client.simpleTransactionExecute(Geral.Hwd, req, ids);
                if (res.exr != ExecutionResult.reOK)
                {                    
                    return (false, res.errMsg);
                }

                return (true, "");
            }
        }
        #endregion        
    }
    #region Classes com Itens usados no model
    /// <summary>
    /// Plain holder with no change notification. Hwd is 0 until CreateServerClass sets it.
    /// </summary>
    public class ItemGeral
    {
        public uint Hwd { get; set; }
        public string SeverContext { get; set; }
        public int ContratadoSelecionado { get; set; }        
    }
    /// <summary>
    /// Only CdiMes and AprovacoesTrocaFolgasPendende notify. The plain properties reach the view
    /// through the notifications in the CdiMes setter, so they must be assigned before it.
    /// </summary>
    public class ItemSelecionado : BaseViewModel
    {
        int _CdiMes = 0;
        string _AprovacoesTrocaFolgasPendende = "";
        public int CdiMes
        {
            get
            {
                return _CdiMes;            
            }
            set
            {
                _CdiMes = value;
                notifyPropertyChanged("CdiMes");
                notifyPropertyChanged("D1sMes");
                notifyPropertyChanged("DtiAno");
                notifyPropertyChanged("MesAnoSelecionado");
                notifyPropertyChanged("DtdApuracaoWFMInicio");
                notifyPropertyChanged("DtdApuracaoWFMFim");
                notifyPropertyChanged("CdiPeriodicidade");
                notifyPropertyChanged("CdiPeriodicidadeMin");
                notifyPropertyChanged("CdiPeriodicidadeMax");
                notifyPropertyChanged("NaoPrimeiroMes");
                notifyPropertyChanged("NaoUltimoMes");
                notifyPropertyChanged("OpacityNaoPrimeiroMes");
                notifyPropertyChanged("OpacityNaoUltimoMes");
                notifyPropertyChanged("AprovacoesTrocaFolgasPendende");
            }
        }
        public string D1sMes { get; set; }
        public int DtiAno { get; set; }
        public DateTime DtdApuracaoWFMInicio { get; set; }
        public DateTime DtdApuracaoWFMFim { get; set; }
        public int CdiPeriodicidade { get; set; }
        public int CdiPeriodicidadeMin { get; set; }
        public int CdiPeriodicidadeMax { get; set; }
        public string AprovacoesTrocaFolgasPendende
        {
            get
            {
                // A stored "0" reads back as empty text, so a zero count shows nothing. Any other
                // string is returned unchanged.
                if (_AprovacoesTrocaFolgasPendende == "0")
                {
                    return "";
                }

                return _AprovacoesTrocaFolgasPendende;
                
            }
            set
            {
                _AprovacoesTrocaFolgasPendende = value;
                notifyPropertyChanged("AprovacoesTrocaFolgasPendende");
            }
        }
        /// <summary>
        /// Joins month text and year with a space. It has no setter and is refreshed only by the
        /// CdiMes notifications.
        /// </summary>
        public string MesAnoSelecionado
        {
            get
            {
                return $"{D1sMes} {DtiAno}";
            }
        }
        /// <summary>
        /// False once the current period equals the minimum. For example, Min 3 and current 3 give
        /// false, and OpacityNaoPrimeiroMes then returns 0.4.
        /// </summary>
        public bool NaoPrimeiroMes
        {
            get
            {
                return !(CdiPeriodicidadeMin == CdiPeriodicidade);
            }
        }
        /// <summary>
        /// Mirrors NaoPrimeiroMes against the maximum period.
        /// </summary>
        public bool NaoUltimoMes
        {
            get
            {
                return !(CdiPeriodicidadeMax == CdiPeriodicidade);
            }
        }
        /// <summary>
        /// Returns 0.4 exactly when NaoPrimeiroMes is false, and 1 otherwise.
        /// </summary>
        public double OpacityNaoPrimeiroMes
        {
            get
            {
                if (CdiPeriodicidadeMin == CdiPeriodicidade)
                {
                    return 0.4;
                }
                else
                {
                    return 1;
                }
            }
        }
        /// <summary>
        /// Returns 0.4 exactly when NaoUltimoMes is false, and 1 otherwise.
        /// </summary>
        public double OpacityNaoUltimoMes
        {
            get
            {
                if (CdiPeriodicidadeMax == CdiPeriodicidade)
                {
                    return 0.4;
                }
                else
                {
                    return 1;
                }
            }
        }
    }

    /// <summary>
    /// Filled column by column in CarregaTiposDias. CdiOpcao_MotivoLancFolga is not assigned there.
    /// </summary>
    public class ItemLstTiposDias
    {
        public int IdTipoDia { get; set; }
        public string DssTipoDia { get; set; }
        public string SiglaTipoDia { get; set; }
        public bool OplDiaTrabalhado { get; set; }
        public bool OplDiaFolga { get; set; }
        public bool OplSolicTrab { get; set; }
        public bool OplSolicFolga { get; set; }
        public bool CdiOpcao_MotivoLancFolga { get; set; }
    }
    /// <summary>
    /// One day-off request record (tag 21) from CarregaEscopo.
    /// </summary>
    public class ItemLstSolicitacoesFolga
    {
        public int CdiContratado { get; set; }
        public DateTime DtdData { get; set; }
        public int CdiTipoDiaWFM { get; set; }
        public string D1sTipoDiaWFM { get; set; }
        public string D1sSiglaTipoDiaWFM { get; set; }
        public int CdiStatusWFM { get; set; }
        public int CdiLogTransacao { get; set; }
        public string DssMotivo { get; set; }
    }
    public class ItemLstEquipesSelecionadas
    {
        public int IdEquipe { get; set; }
    }
    /// <summary>
    /// One unit record (tag 0). Its CdiFormularioWF is copied onto the day cells that follow it.
    /// </summary>
    public class ItemLstUnidadesControles
    {
        public int IdUnidade { get; set; }
        public string DssUnidade { get; set; }
        public string Plano { get; set; }
        public int CdiOpcao_MotivoLancFolga { get; set; }
        public int CdiOpcao_ObrigarMotFolga { get; set; }
        public int CdiFormularioWF { get; set; }
        public int CdiCodEtapa { get; set; }
    }
    /// <summary>
    /// One team record (tag 1), linked to the unit that preceded it in the stream.
    /// </summary>
    public class ItemLstEquipes
    {
        public int IdUnidade { get; set; }
        public int IdEquipe { get; set; }
        public string DssEquipe { get; set; }
        public string DssTurno { get; set; }
        public string HrdHorasInicio { get; set; }
        public string HrdHorasFim { get; set; }        
    }
    /// <summary>
    /// One contracted record (tag 3), linked to the preceding team. OutrosContratados marks
    /// everyone but the current contracted id.
    /// </summary>
    public class ItemLstContratados
    {
        public int IdEquipe { get; set; }
        public int IdContratado { get; set; }
        public string DssNome { get; set; }
        public bool OutrosContratados { get; set; }
    }
    /// <summary>
    /// One calendar cell built from a tag-4 record. It is the type held by ItemCellSelecionado,
    /// whose ids the write requests send.
    /// </summary>
    public class ItemLstDatas : BaseViewModel
    {
        public int IdEquipe { get; set; }
        public int IdContratado { get; set; }
        public DateTime DataDia { get; set; }
        /// <summary>
        /// Day of month as text; for example, the 5th gives "5".
        /// </summary>
        public string Dia
        {
            get
            {
                return DataDia.Day.ToString();
            }
        }
        public int CdiTipoDia { get; set; }
        public string SiglaTipoDia { get; set; }
        public bool OplDiaTrabalho { get; set; }
        bool _OplDiaSelecionado = false;
        /// <summary>
        /// Also notifies CorFundoCalendario, because the background color depends on selection
        /// first.
        /// </summary>
        public bool OplDiaSelecionado
        {
            get 
            {
                return _OplDiaSelecionado;            
            }
            set
            {
                _OplDiaSelecionado = value;
                notifyPropertyChanged("OplDiaSelecionado");
                notifyPropertyChanged("CorFundoCalendario");
            }
        }
        public int CdiQuadroPessoaWFMItem { get; set; }
        public int CdiSituacaoDia { get; set; }
        /// <summary>
        /// Selection wins over everything else. Otherwise situation 1 picks between a worked and a
        /// non-worked color, and any other situation gets a third color; for example, an unselected
        /// cell with CdiSituacaoDia 2 returns "#ffffdf".
        /// </summary>
        public Color CorFundoCalendario
        {
            get
            {
                if (OplDiaSelecionado)
                {
                    return Color.FromHex("#59efff");
                }
                else if (CdiSituacaoDia == 1)
                {
                    if (OplDiaTrabalho)
                    {
                        return Color.FromHex("#FFFFFF");
                    }
                    else
                    {
                        return Color.FromHex("#DCF2E5");
                    }
                }
                else
                    return Color.FromHex("#ffffdf");
            }
        }
        public bool OplExisteOcorrencia { get; set; }
        public bool OplExisteContratadosFolga { get; set; }
        public bool OplExisteAprovacoesPendentes { get; set; }
        public int CdiFormularioWF { get; set; }
    }    
    #endregion
}
