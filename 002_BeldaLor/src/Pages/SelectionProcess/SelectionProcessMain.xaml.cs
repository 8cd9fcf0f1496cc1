using PelneRix.Buffer;
using PelneRix.Client;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.SelectionProcess
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionProcessMain : ContentPageBase
    {
        #region Properties
        public ObservableCollection<TiposVagasList> lstType { get; set; }
        #endregion

        public string _serverContext { get; set; } = "";
        readonly SelectionProcessModel _viewModel;
        public SelectionProcessMain(string pSeverContext) : base(pSeverContext)
        {
            _viewModel = new SelectionProcessModel();
            BindingContext = _viewModel;
            _serverContext = pSeverContext;
            InitializeComponent();

            #region Methods
            lstType = new ObservableCollection<TiposVagasList>();
            GenerateTypeJobs();
            InitTypeJobs();
            #endregion
        }

        protected override bool internalInitialize()
        {
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }
        /// <summary>
        /// Metodo para gerar o objeto do tipo de vagas
        /// </summary>
        async void GenerateTypeJobs()
        {

            RPCBuffer rpcBuffer = new RPCBuffer();
            rpcBuffer.rewrite(true);
            rpcBuffer.writeIntField(true, 0);
            rpcBuffer.writeBoolField(true, true);
            RequestPair[] pairs = {
                new RequestPair(1896051821u, rpcBuffer)
            };
            // The request is async: this runs after the constructor has already called
            // InitTypeJobs, so the list is bound first and filled later through the
            // ObservableCollection.
            var (result, _, pairsReturns, _) = await App.client.simpleTransactionExecute("Web2Candidato2TiposVagas", serverContext, pairs, new uint[] { 1896051821u }, -1);
            lstType.Clear();
            // Rows are only read when the transaction finished as Done and returned at least one
            // record; otherwise the list stays empty. A failed one returns no reply at all, so the
            // result is checked first.
            if (result == ExecutionResult.reOK && pairsReturns[0].buffer?.recordCount > 0)
            {
                // first() is called once before the loop to move onto the first record; the loop
                // stops when eof is set.
                pairsReturns[0].buffer.first();
                while (!pairsReturns[0].buffer.eof)
                {
                    string qtd;
                    // Field 4 holds the number of openings: 1 gives "1 Vaga", 2 gives "2 Vagas",
                    // and 0 also gives the singular form.
                    if(pairsReturns[0].buffer.fieldAsInt[4] > 1)
                    {
                        qtd = pairsReturns[0].buffer.fieldAsString[4] + " Vagas";
                    }
                    else 
                    { 
                        qtd = pairsReturns[0].buffer.fieldAsString[4] + " Vaga"; 
                    }
                    lstType.Add(new TiposVagasList()
                    {
                        nome = pairsReturns[0].buffer.fieldAsString[1],
                        qtd = qtd,
                        cdi = pairsReturns[0].buffer.fieldAsInt[0],

                       
                    });
                    
                    pairsReturns[0].buffer.next();
                }
            }
            // The loading indicator is hidden on every path that returns normally, including an
            // empty or failed result.
            lstTypeJobs.BatchCommit();
            lstTypeJobs.IsBusy = false;
            showOrHideFullPageActivityIndicator(false);

        }

        /// <summary>
        /// Metodo para gerar o componete visual das vagas disponiveis
        /// </summary>
        void InitTypeJobs()
        {
            lstTypeJobs.IsBusy = true;
            lstTypeJobs.BatchBegin();
            // The page's own collection replaces the XAML binding to the view model, so later
            // Clear and Add calls on lstType show up directly in the list.
            lstTypeJobs.ItemsSource = lstType;
            lstTypeJobs.LoadMoreCommandParameter = lstType;
        }
        /// <summary>
        /// Metodo para executar após clicar na vaga
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lstTypeJobs_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Only TiposVagasList items open the details page; any other item data is ignored.
            TiposVagasList item = e.ItemData as TiposVagasList;

            if (item != null)
            {
                var _config = item;
                App.pushPage(new SelectionProcessResume(_serverContext, _config.cdi, _config.nome
                        ), null);
            }

        }
    }
}
