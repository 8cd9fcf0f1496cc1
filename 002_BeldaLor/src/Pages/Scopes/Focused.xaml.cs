using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.Pages.Scopes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Focused : ContentPageBase
    {
        //Conteiner da aplicação Focada
        public ContentPageBase targetObject { get; set; }

        //Serviço da grid de funcionários
        IDalriNexService _grid;

        //Comando do Load more
        Command<Object> _loadMoreCommand;

        //Componente de pesquisa
        SearchBox _searchBox;

        //ID para consultas de funcionário por ID
        int _detailsQueryId;

        //Última alteração de texto recebida enquanto a lista estava ocupada
        TextChangedEventArgs _pendingSearchText;

        public Focused(string pSeverContext) : base(pSeverContext)
        {
            //Inicializa a instância do comando e aloca o método de carregar mais itens
            _loadMoreCommand = new Command<object>(
                this.loadMoreItems,
                this.canLoadMoreItems
            );

            //inicializa os componentes da página
            InitializeComponent();
        }

        //Métodos Virtuais da Classe base

        //Método que inicializa a página
        protected override bool internalInitialize ()
        {
            //Adiciona a indicação de que a grid está carregando
            this.canHideActivityIndicatorAfterInitialize = false;

            //Inicializa a grid
            this.initGrid();

            // Returning true while initGrid is still running lets the page finish initializing;
            // the activity indicator stays visible because hiding it was disabled above and
            // initGrid hides it itself.
            return true;
        }

        //Cria e inicializa a grid de funcionários
        private async void initGrid()
        {
            //Inicializa o indicador de atividade geral
            lstEmployees.IsBusy = true;
            lstEmployees.BatchBegin();

            try
            {
                //Cria a grid
                this._grid = new DalriNexRemote(App.client, "FocusEmployeeByIDMobileGrid",serverContext) { maxPage = 30 , thumbnailSize = 180};

                //Inicializa a grid
                var (resultInit, messageInit) = await this._grid.initialize(true);
                // On failure the list keeps no ItemsSource and no LoadMoreCommand, so nothing else
                // is requested from the grid.
                if (!resultInit)
                {
                    ScreenUtils.showException(
                        (string.IsNullOrEmpty(messageInit)) ?
                        "Unidentified error" :
                        messageInit
                    );
                    return;
                }

                //Configura os filtros da grid
                var filters = new RPCBuffer();
                // The initial filter asks for names whose start matches "*", using the same field,
                // condition and value layout as the search filter below.
                filters.writeIntField(true, 0); //Dados do Field
                filters.writeIntField(false, this._grid.recordsData.fieldIndexByName("CON_DssNome")); //FieldIndex (Primeiro campo de nome referente ao funcionário: CON_DssNome - Mas no Field de Enum)
                filters.writeIntField(true, (int)RPCField.fieldTypeEnum.fByte); //Tipo dos dados de condição
                filters.writeByteField(false, (Byte)GridOperatorType.otLike); //RPCFieldConditionEnum.appendFinal - Retorna todos os registros que possuam o inicio igual
                filters.writeIntField(true, (int)RPCField.fieldTypeEnum.fString); //Tipo dos dados de comparação
                filters.writeStringField(false, "*"); //Sinal de * para término do comando de pesquisa
                
                var (resultFilter, messageFilter) = await this._grid.filter(filters);
                if (!resultFilter)
                {
                    // A failure here shows the error and skips binding the list; the finally block
                    // still releases the indicators.
                    ScreenUtils.showException(
                        (string.IsNullOrEmpty(messageFilter)) ?
                        "Unidentified error" :
                        messageFilter
                    );
                    return;
                }

                //Atribui a Bindagem dos dados ao componente de lista de funcionários
                this.lstEmployees.ItemsSource = this._grid.recordsData.bindingSource;

                //Atribui a indicação do load more
                this.lstEmployees.LoadMoreCommandParameter = this.lstEmployees;
                this.lstEmployees.LoadMoreCommand = _loadMoreCommand;

                //Recupera o ID para consultas de funcionário por ID
                _detailsQueryId = (this._grid.recordsData.recordCount.Equals(0)) ? 0 : this._grid.recordsData.fieldAsInt[0];
            }
            finally
            {
                // The finally also runs on the early return after a failed initialize and on the
                // failed filter, so the page activity indicator and the list busy state are
                // always cleared.
                showOrHideFullPageActivityIndicator(false);
                lstEmployees.BatchCommit();
                lstEmployees.IsBusy = false;
            }
        }

        //Método de finalização da página
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            //Libera o itemsource
            this.lstEmployees.ItemsSource = null;

            //Desaloca os eventos do componente
            this.lstEmployees.ItemAppearing -= this.lstEmployees_ItemAppearing;
            // Handlers attached in XAML are detached on finalize so the list no longer calls into
            // this page.
            this.lstEmployees.ItemTapped    -= this.lstEmployees_ItemTapped;

            this.lstEmployees.ScrollStateChanged -= this.lstEmployees_ScrollStateChanged;

            //Libera o command do load more
            _loadMoreCommand = null;
            // The list command is cleared after the field so no load more can start while the page
            // is ending.
            this.lstEmployees.LoadMoreCommand = null;

            //Libera o componente de pesquisa
            _searchBox.finalize(pEndTasks);
            _searchBox = null;

            //Finaliza o serviço de grid
            pEndTasks.Add(_grid.terminate());
        }


        //Recupera os blobs na grid
        private void lstEmployees_ItemAppearing(object pSender, ItemAppearingEventArgs pE)
        {
            //Converte o item para uma instância de DictionaryWrapper
            if (pE.ItemData is DictionaryWrapper tmpDict)
            {
                //Recupera a instância do componente subjacente ao wrapper
                RPCRecord tmpRecordItem = (RPCRecord)tmpDict;

                //Adiciona o ID da imagem deste componente na fila do serviço de pesquisa
                if (tmpRecordItem.fieldCount >= 3)
                {
                    // Only the blob id is queued here; the photo is fetched by the grid service as
                    // rows scroll into view, not for the whole list at once.
                    this._grid.fetchBlob(tmpRecordItem[3]);
                }
            }
        }

        //Execução da lógica do carregar mais imagens
        private bool canLoadMoreItems(object pObj)
        {
            // Load more is offered only after initialization, while no other grid request holds
            // the list busy, and while the grid still has records left to fetch (eof false).
            return this.initialized && !this.lstEmployees.IsBusy && !this._grid.eof;
        }
        private async void loadMoreItems(object pObj)
        {
            // The command parameter is the list itself, set as LoadMoreCommandParameter in
            // initGrid.
            if (pObj is SfListView tmpSTV)
            {
                // This repeats the busy check because the command can run after CanExecute was
                // evaluated, and two overlapping page requests on the same grid must not start.
                if (initialized && !tmpSTV.IsBusy)
                {
                    tmpSTV.IsBusy = true;
                    tmpSTV.BatchBegin();

                    //Solicitar a atualização de dados e a obtenção dos próximos registros
                    bool result;
                    string message;
                    // BatchCommit and clearing IsBusy stay in finally so a thrown request never
                    // leaves the list frozen in batch mode or blocks later loads and searches.
                    try
                    {
                        (result, message) = await this._grid.getNextRecord(true);
                    }
                    finally
                    {
                        tmpSTV.BatchCommit();
                        tmpSTV.IsBusy = false;
                    }
                    // The result is checked after the finally block so the list is committed and
                    // unlocked before the error dialog appears.
                    if (!result)
                    {
                        ScreenUtils.showException(
                            (string.IsNullOrEmpty(message)) ?
                            "Unidentified error" :
                            message
                        );
                    }
                }
            }
        }

        //Método de abertura da página de detalhes do elemento
        private void lstEmployees_ItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            // Taps are ignored while a load or search is replacing the records, so a row is never
            // read mid-update.
            if (this.lstEmployees.IsBusy == false)
            {
                //Só manipule quando for tipo item e não registro de status / head / footer / outros
                if (pE.ItemType == ItemType.Record)
                {
                    var tmpItemData = (pE.ItemData is DictionaryWrapper) ? (DictionaryWrapper)pE.ItemData : null;
                    if (tmpItemData is DictionaryWrapper)
                    {
                        // Values are read from the record owner of the wrapper, which is the row
                        // bound to the tapped item.
                        BindableRecord tmpBS = tmpItemData.recordOwner;

                       
                        // A new instance of the same page type as the current targetObject is
                        // created on every tap, with this page's server context, so each opened
                        // detail page gets its own scope and the previous one is not reused.
                        targetObject = (ContentPageBase)Activator.CreateInstance(
                          targetObject.GetType(),
                          this.serverContext
                        );


                        // The scope is filled by looking up each column by name in the grid
                        // records, so the detail page gets the id, job title, name and photo bytes
                        // of the tapped row.
                        targetObject.setScope(new PelneRix.Models.ScopeInfo()
                        {
                            Id = tmpBS[this._grid.recordsData.fieldIndexByName("CON_CdiContratado")].asInteger,
                            Detail = tmpBS[this._grid.recordsData.fieldIndexByName("CAR_D1sCargo")].asString,
                            Name = tmpBS[this._grid.recordsData.fieldIndexByName("CON_DssNome")].asString,
                            Image = tmpBS[this._grid.recordsData.fieldIndexByName("CON_DsbFoto")].asByteArray
                        });

                        App.pushPage(targetObject);
                    }
                    else
                    {
                        ScreenUtils.showException("Invalid buffer instance.");
                    }
                }
            }
        }

        //Libera o teclado quando o listview for scrolado
        void lstEmployees_ScrollStateChanged(object pSender, ScrollStateChangedEventArgs pE)
        {
            // Scrolling the list drops the search box focus, which hides the keyboard.
            _searchBox?.unfocus();
        }

        //Método de aplicação de filtros ao listview
        private async void srcSearch_textTyped (object pSender, TextChangedEventArgs pE)
        {
            //Verifica se a página foi inicializada e se o listview não está ocupado
            if (initialized && !lstEmployees.IsBusy)
            {
                //Inicializa o indicador de atividade geral
                lstEmployees.IsBusy = true;
                lstEmployees.BatchBegin();

                bool result;
                string message;
                try
                {

                    // When the text is empty or only whitespace the buffer stays null, and the
                    // grid is filtered with no conditions, which shows the whole list again.
                    RPCBuffer tmpFilters = null;

                    //Verifica se precisa filtrar algo
                    if (!string.IsNullOrWhiteSpace(pE.NewTextValue))
                    {
                        // The buffer is written as a flat sequence: field marker, field index,
                        // condition, value; each later filter is prefixed by an "or" condition, so
                        // the order of writes must not change.
                        tmpFilters = new RPCBuffer();

                        //Filtro 1: Nome da pessoa
                        string tmpSearchText = pE.NewTextValue.Trim();
                        tmpFilters.writeIntField(true, 0); //Dados do Field
                        tmpFilters.writeIntField(false, this._grid.recordsData.fieldIndexByName("CON_DssNome")); //FieldIndex (Primeiro campo de nome referente ao funcionário: CON_DssNome - Mas no Field de Enum)
                        tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fByte); //Tipo dos dados de condição
                        tmpFilters.writeByteField(false, (Byte)GridOperatorType.otLike); //RPCFieldConditionEnum.appendFinal - Retorna todos os registros que possuam o inicio igual
                        tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fString); //Tipo dos dados de comparação
                        tmpFilters.writeStringField(false, tmpSearchText); //Texto pesquisado

                        //Filtro 2: Cargo da pessoa
                        tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fByte); //Tipo dos dados de condição
                        tmpFilters.writeByteField(false, (Byte)GridOperatorType.otOr); //Operador OU entre os filtros
                        tmpFilters.writeIntField(true, 0); //Dados do Field
                        tmpFilters.writeIntField(false, this._grid.recordsData.fieldIndexByName("CAR_D1sCargo")); //FieldIndex (Campo do cargo: CAR_D1sCargo)
                        tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fByte); //Tipo dos dados de condição
                        tmpFilters.writeByteField(false, (Byte)GridOperatorType.otLike); //RPCFieldConditionEnum.appendFinal - Retorna todos os registros que possuam o inicio igual
                        tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fString); //Tipo dos dados de comparação
                        tmpFilters.writeStringField(false, tmpSearchText); //Texto pesquisado

                        //Filtro 3: Código do funcionário (só se for int)
                        int tmpSearchTextEmployeeId;
                        // The employee code filter is added only when the trimmed text parses as
                        // an int, for example "1234"; text such as "Ana" searches only name and
                        // job title.
                        if (int.TryParse(tmpSearchText, out tmpSearchTextEmployeeId))
                        {
                            tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fByte); //Tipo dos dados de condição
                            tmpFilters.writeByteField(false, (Byte)GridOperatorType.otOr); //Operador OU entre os filtros
                            tmpFilters.writeIntField(true, 0); //Dados do Field
                            tmpFilters.writeIntField(false, this._grid.recordsData.fieldIndexByName("CON_CdiContratado")); //FieldIndex (Campo do código do funcionário: CON_CdiContratado)
                            tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fByte); //Tipo dos dados de condição
                            tmpFilters.writeByteField(false, (Byte)GridOperatorType.otEqual); //Condição de igualdade
                            tmpFilters.writeIntField(true, (int)RPCField.fieldTypeEnum.fString); //Tipo dos dados de comparação
                            tmpFilters.writeStringField(false, tmpSearchText +"*"); //Sinal de * para término do comando de pesquisa
                        }
                    }

                    //Aplica o filtro na grid
                    (result, message) = await this._grid.filter(tmpFilters, true) ;
                }
                finally
                {
                    lstEmployees.BatchCommit();
                    lstEmployees.IsBusy = false;
                }
                if (!result)
                {
                    ScreenUtils.showException(
                        (string.IsNullOrEmpty(message)) ?
                        "Unidentified error" :
                        message
                    );
                }

                //Aplica o texto digitado enquanto o filtro anterior era executado
                var tmpPending = _pendingSearchText;
                _pendingSearchText = null;
                if (tmpPending != null)
                {
                    srcSearch_textTyped(pSender, tmpPending);
                }
            }
            else if (initialized)
            {
                //Guarda o último texto digitado para aplicar quando a lista for liberada
                _pendingSearchText = pE;
            }


        }


        //Aplica o limpar os filtros
        private async void srcSearch_btnClearTapped(object pSender, EventArgs pE)
        {
            if (initialized && !lstEmployees.IsBusy)
            {
                // The clear button applies an empty buffer, which removes every condition; it is
                // skipped while the list is busy.
                await this._grid.filter(new RPCBuffer(), true);
            }
        }


        //Inicializa a caixa de pesquisa
        private void stackLayout_ChildAdded(object pSender, ElementEventArgs pE)
        {
            // The search box lives inside the header template, so it is only reachable when the
            // header StackLayout adds it as a child; the first SearchBox added is kept.
            if (_searchBox == null)
            {
                _searchBox = pE?.Element as SearchBox;
            }
            // initialize runs on each child added, including when the reference was already kept.
            _searchBox?.initialize();
        }
    }
}
