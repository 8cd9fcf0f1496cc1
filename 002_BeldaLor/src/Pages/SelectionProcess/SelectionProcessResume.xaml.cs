using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Pages.PopUp;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.SelectionProcess
{
    /// <summary>
    /// Classificação da página
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionProcessResume : ContentPageBase
    {
        #region Properties

        /// <summary>
        /// Contexto da tela
        /// </summary>
        public string _serverContext { get; set; } = "";
        public ObservableCollection<JobsResumeList> lstJobsResume { get; set; }
        private readonly SelectionProcessModel _viewModel;

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Construtor padrão da página
        /// </summary>
        public SelectionProcessResume(string pSeverContext, int pcdiTipoVaga, string pTituloVaga)
             : base(pSeverContext)
        {
            // Cria o viewModel desse modelo
            _viewModel = new SelectionProcessModel();
            // Set before BindingContext so the page Title binding picks up titutipolovaga.
            _viewModel.cdiTipovaga = pcdiTipoVaga;
            _viewModel.titutipolovaga = pTituloVaga;
            // The detail popup takes the page's context from the view model.
            _viewModel.serverContext = pSeverContext;
            this.BindingContext = _viewModel;
            _serverContext = pSeverContext;
            //Carrega os componentes de tela
            InitializeComponent();

            // Created before OnAppearing runs, which both fills it and hands it to the list view.
            lstJobsResume = new ObservableCollection<JobsResumeList>();
        }
        #endregion

        #region Methods

        #region Init

        /// <summary>
        /// Método assíncrono responsável pela montagem da tela
        /// </summary>
        protected override bool internalInitialize()
        {
            return true;
        }

        /// <summary>
        /// Método assíncrono que será executado para finalizar a tela. 
        /// this método deve ser implementado para finalizar o timer de refresh,
        /// ele cria uma lista de tarefas que serão executadas em paralelo.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }
        /// <summary>
        /// Chama a impressão dos registros dependendo do método
        /// </summary>
        async void GenerateTypeJobs()
        {
            // Remembers which list is shown so OnAppearing reloads the same one and the detail
            // popup gets the same mode.
            _viewModel.cdiTiporesumo = 1;

            //Separa os filtros na mensagem
            RPCBuffer buffer = new RPCBuffer();
            buffer.rewrite(true);

            //Cria o buffer
            buffer.writeIntField(true, _viewModel.cdiTipovaga);
            // The field order must match what the server method expects. Both loaders send this
            // same sequence and differ only in the request id.
            buffer.writeIntField(false, 1);
            buffer.writeBoolField(false, false);
            buffer.writeIntField(false, 0);
            buffer.writeIntField(false, 100);
            buffer.writeStringField(false, "");
            buffer.writeStringField(false, "");
            buffer.writeIntField(false, 0);
            buffer.writeBoolField(true, true);
            //Pesquisa o registro
            var request = new RequestPair[]{
            new RequestPair( 1896051398u, buffer)
                };
            //Chama o BD
            var (statusRetorno, metodo, ded, mensagem) = await App.client.simpleTransactionExecute("Web2Candidato2TiposVagas", serverContext, request, new uint[] { 1896051824u }, -1);

            var (status, requestsSaida) = (statusRetorno, ded);

            // Empties the shared collection before refilling, so switching tabs never mixes the
            // two lists. A failed call (which returns no reply at all) or an empty result leaves
            // the list empty.
            lstJobsResume.Clear();
            //Verifica se é EOF
            if (status == ExecutionResult.reOK && requestsSaida[0].buffer?.recordCount > 0)
            {
                // Moves the cursor onto the first record before the loop; each row is read only
                // after `first()` has positioned it.
                requestsSaida[0].buffer.first();
                //Percorre todos eles
                while (!requestsSaida[0].buffer.eof)
                {
                    string sSalario;

                    // Only a non-empty salary field is read as a number; an empty one shows the
                    // translated "FillData" text instead.
                    if (requestsSaida[0].buffer.fieldAsString[23] != "")
                    {                        
                        // Currency follows the device culture, e.g. 2500 under pt-BR gives
                        // "Sálario: R$ 2.500,00", while the date below always uses dd/MM/yyyy.
                        sSalario = "Sálario: " + requestsSaida[0].buffer.fieldAsFloat[23].ToString("C2",
    System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        sSalario = "Sálario: " + PelneRix.Utils.Translation.getValueFromResource("FillData");                       
                    }

                    //Adiciona na lista
                    lstJobsResume.Add(new JobsResumeList()
                    {
                        cdiVaga = requestsSaida[0].buffer.fieldAsInt[12],
                        cdiTipoVaga = requestsSaida[0].buffer.fieldAsInt[9],
                        tituloVaga = requestsSaida[0].buffer.fieldAsString[7],
                        dataPublicacao = requestsSaida[0].buffer.fieldAsDateTime[22],
                        cidade = requestsSaida[0].buffer.fieldAsString[0],
                        estado = requestsSaida[0].buffer.fieldAsString[4],
                        jaInscrito = requestsSaida[0].buffer.fieldAsBool[1],
                        localVaga = $"{requestsSaida[0].buffer.fieldAsString[0]} - {requestsSaida[0].buffer.fieldAsString[4]}",
                        vlrSalario = requestsSaida[0].buffer.fieldAsString[23],
                        DataPublicacaoStr = $"Publicado em: {requestsSaida[0].buffer.fieldAsDateTime[22].ToString("dd/MM/yyyy")}",
                        SalarioStr = sSalario,
                        photo = requestsSaida[0].buffer.fieldAsByteArray[5]
                    });
                    requestsSaida[0].buffer.next();
                }

            }
            //Finaliza o loading
            lstJobs.BatchCommit();
            lstJobs.IsBusy = false;
            showOrHideFullPageActivityIndicator(false);
        }

        /// <summary>
        /// Chama a impressão dos registros dependendo do método
        /// </summary>
        async void GenerateTypeJobsregistered()
        {
            // Value 2 marks the applied-to list; OnAppearing and the detail popup both read it.
            _viewModel.cdiTiporesumo = 2;

            //Separa os filtros na mensagem
            RPCBuffer buffer = new RPCBuffer();
            buffer.rewrite(true);

            //Cria o buffer
            buffer.writeIntField(true, _viewModel.cdiTipovaga);
            // Same filter sequence as GenerateTypeJobs; only the request id differs.
            buffer.writeIntField(false, 1);
            buffer.writeBoolField(false, false);
            buffer.writeIntField(false, 0);
            buffer.writeIntField(false, 100);
            buffer.writeStringField(false, "");
            buffer.writeStringField(false, "");
            buffer.writeIntField(false, 0);
            buffer.writeBoolField(true, true);
            //Pesquisa o registro
            var request = new RequestPair[]{
            new RequestPair( 1896153134u, buffer)
                };
            //Chama o BD
            var (statusRetorno, metodo, ded, mensagem) = await App.client.simpleTransactionExecute("Web2Candidato2TiposVagas", serverContext, request, new uint[] { 1896051824u }, -1);

            var (status, requestsSaida) = (statusRetorno, ded);

            // Empties the shared collection before refilling, so switching tabs never mixes the
            // two lists. A failed call (which returns no reply at all) or an empty result leaves
            // the list empty.
            lstJobsResume.Clear();
            //Verifica se é EOF
            if (status == ExecutionResult.reOK && requestsSaida[0].buffer?.recordCount > 0)
            {
                // Moves the cursor onto the first record before the loop; each row is read only
                // after `first()` has positioned it.
                requestsSaida[0].buffer.first();
                //Percorre todos eles
                while (!requestsSaida[0].buffer.eof)
                {
                    string sSalario;

                    if (requestsSaida[0].buffer.fieldAsString[23] != "")
                    {
                        sSalario = "Sálario: " + requestsSaida[0].buffer.fieldAsFloat[23].ToString("C2",
    System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        sSalario = "Sálario: " + PelneRix.Utils.Translation.getValueFromResource("FillData");
                    }

                    //Adiciona na lista
                    lstJobsResume.Add(new JobsResumeList()
                    {
                        cdiVaga = requestsSaida[0].buffer.fieldAsInt[12],
                        cdiTipoVaga = requestsSaida[0].buffer.fieldAsInt[9],
                        tituloVaga = requestsSaida[0].buffer.fieldAsString[7],
                        dataPublicacao = requestsSaida[0].buffer.fieldAsDateTime[22],
                        cidade = requestsSaida[0].buffer.fieldAsString[0],
                        estado = requestsSaida[0].buffer.fieldAsString[4],
                        jaInscrito = requestsSaida[0].buffer.fieldAsBool[1],
                        localVaga = $"{requestsSaida[0].buffer.fieldAsString[0]} - {requestsSaida[0].buffer.fieldAsString[4]}",
                        vlrSalario = requestsSaida[0].buffer.fieldAsString[23],
                        DataPublicacaoStr = $"Publicado em: {requestsSaida[0].buffer.fieldAsDateTime[22].ToString("dd/MM/yyyy")}",
                        SalarioStr = sSalario,
                        photo = requestsSaida[0].buffer.fieldAsByteArray[5],
                        carta = requestsSaida[0].buffer.fieldAsByteArray[24],
                        cartastr = System.Text.Encoding.Default.GetString(requestsSaida[0].buffer.fieldAsByteArray[24]),
                    });
                    requestsSaida[0].buffer.next();
                }

            }
            //Finaliza o loading
            lstJobs.BatchCommit();
            lstJobs.IsBusy = false;
            showOrHideFullPageActivityIndicator(false);
        }

        /// <summary>
        /// Vai iniciar o processo de trazer os tipos de jobs
        /// </summary>
        private void InitTypeJobs()
        {
            // Set IsBusy property to open indicator
            lstJobs.IsBusy = true;

            lstJobs.BatchBegin();
            // Replaces the XAML ItemsSource binding with this page's collection. Because the same
            // ObservableCollection is cleared and refilled, later loads update the list without
            // reassigning it.
            lstJobs.ItemsSource = lstJobsResume;

            // Item Source is assigned as collection.
            // One data for each item (LoadMoreCommandParameter of SfListView) is assigned as collection.
            lstJobs.LoadMoreCommandParameter = lstJobsResume;

        }
        #endregion
        #endregion

        private void SfSegmentedControl_SelectionChanged(object pSender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs pE)
        {
            // Segment 0 shows all openings; any other segment shows the ones already applied to.
            if (pE.Index == 0)
            {
                GenerateTypeJobs();
            }
            else
            {
                GenerateTypeJobsregistered();
            }
    }

    /// <summary>
    /// Vai abrir o detalhe da vaga selecionada
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    async void lstTypeJobs_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var record = e.ItemData as JobsResumeList;
            // Taps on anything that is not a job row open nothing.
            if (record != null)
            {
                // Popup size is relative to the root page, e.g. an 800×400 page gives 680 high and
                // 380 wide.
                Popup detail = new Popup(sender)
                {
                    HeightRequest = (Xamarin.Forms.Application.Current.MainPage.Height * 0.85), //Make popup height use 85% of the root page's height
                    WidthRequest = (Xamarin.Forms.Application.Current.MainPage.Width * 0.95),
                    animationType = PopupAnimationType.patSlideFromRight
                };

                // The template builds the detail view when the popup shows it, using the tapped
                // record and the current list mode.
                detail.contentTemplate = new Xamarin.Forms.DataTemplate(() =>
                {
                    JobsResumeList rec = (JobsResumeList)record;


                    return new SelectionProcessDetailPopup(
                        detail,
                        _viewModel,
                        _viewModel.serverContext,
                        rec.tituloVaga,
                        rec.vlrSalario,                        
                        rec.dataPublicacao,
                        rec.localVaga,
                        rec.cdiVaga,
                        _viewModel.cdiTiporesumo,
                        rec.carta
                        );               
                     
                });

                // Awaiting yields once, so showPopup runs after the tap handler has returned
                // control to the UI loop.
                await Task.Delay(1);
                detail.showPopup();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any value other than 2, including the initial one, loads all openings.
            if (_viewModel.cdiTiporesumo == 2)
            {
                GenerateTypeJobsregistered();
            } else
            {
                GenerateTypeJobs();
            }
            InitTypeJobs();
        }
    }
}
