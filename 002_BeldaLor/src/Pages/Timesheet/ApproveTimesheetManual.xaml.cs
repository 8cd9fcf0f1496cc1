/*
 * Shows a page where the user picks a year and a month from two lookups and then moves on to a
 * next page for that period. On start-up it runs one server transaction to load the available
 * years into the view model, and it shows any failure to the user. The year lookup sets the view
 * model's Ano. The month lookup writes that year into its own request, so the months offered
 * depend on the year chosen first. The next-step button passes the server context, Ano and Mes to
 * ApproveTimesheetManualContratados.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;
using System.Collections.ObjectModel;
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.CustomUIComponents.Inputs;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManual : ContentPageBase
    {
        /// <summary>
        /// Event id sent as the only request in CarregaBuffer and also named as the result to
        /// return.
        /// </summary>
        private const uint GetAnosMesesEvent = 1896083567u;

        private readonly ApproveTimesheetViewModel _viewModel;
        /// <summary>
        /// Kept so btnNextStep can hand the same server context to the next page.
        /// </summary>
        public string _serverContext { get; set; } = "";
        public ObservableCollection<ItemAno> lstAno { get; set; }
        public ApproveTimesheetManual(string pSeverContext) 
            : base(pSeverContext)
        {
            _viewModel = new ApproveTimesheetViewModel();
            InitializeComponent();
            // Hooked here so that every month lookup query carries the currently selected year.
            lokMes.onGridInitBeforeParams += LokMes_onGridInitBeforeParams;
            this.BindingContext = _viewModel;
            _viewModel.serverContext = pSeverContext;
            _serverContext = pSeverContext;
            lokMes.serverContext = pSeverContext;
            lokAno.serverContext = pSeverContext;
        }

        /// <summary>
        /// Called when the month lookup builds its request; it writes _viewModel.Ano as an integer
        /// field, and errors are shown instead of being thrown.
        /// </summary>
        private void LokMes_onGridInitBeforeParams(PelneRix.Buffer.RPCBuffer pInitBuffer, int CdiCampo)
        {
            try
            {
                pInitBuffer.writeIntField(true, _viewModel.Ano);
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
        }

        private void apLookupValueChangedAno(object pSender, ApLookupValueChangedEventArgs pE)
        {
            // Stores the id of the chosen year, which LokMes_onGridInitBeforeParams later sends
            // with the month query.
            _viewModel.Ano = pE.lookupValue.id;
            OnPropertyChanged("Ano");
        }
        private void apLookupValueChangedMes(object pSender, ApLookupValueChangedEventArgs pE)
        {
            _viewModel.Mes = pE.lookupValue.id;
            OnPropertyChanged("Mes");
        }
        /// <summary>
        /// CarregaBuffer is async void, so this returns true before the load has finished.
        /// </summary>
        protected override bool internalInitialize()
        {
            lstAno = new ObservableCollection<ItemAno>();
            CarregaBuffer();
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks) { }

        /// <summary>
        /// Async void, so callers cannot await it; all errors are caught here and shown on screen.
        /// </summary>
        private async void CarregaBuffer()
        {
            var PBuffer = new PelneRix.Buffer.RPCBuffer();
            var RecBuf = new PelneRix.BufferRecord.BindableBuffer();

            // Prepares a local two-column record buffer: column 0 integer, column 1 string.
            RecBuf.rewrite(true);
            RecBuf.setFieldNameAndType(0, "FIELD_0", PelneRix.Buffer.RPCFieldType.dtInteger);
            RecBuf.setFieldNameAndType(1, "FIELD_1", PelneRix.Buffer.RPCFieldType.dtString);

            var lBuffers = new PelneRix.Client.RequestPair[]
            {
                new PelneRix.Client.RequestPair(GetAnosMesesEvent, PBuffer)
            };

            try
            {
                // On any result other than reOK, the error message is shown and the view model
                // lists are left untouched.
                var (lExecutionResult, _, lResultRecords, lErrorMessage) = await App.client.simpleTransactionExecute("ApontamentosPorEventosUtils", this.serverContext, lBuffers, new uint[] { GetAnosMesesEvent });
                if (lExecutionResult != PelneRix.Client.ExecutionResult.reOK)
                {
                    ScreenUtils.showException(lErrorMessage);
                    return;
                }
                // Only the first returned record set is read.
                var lRecordBuffers = lResultRecords[0].buffer;


                lRecordBuffers.first();
                RecBuf.appendTypedRecord(null);

                // Appends a record to RecBuf for each returned row and copies both columns into
                // it.
                while (!lRecordBuffers.eof)
                {
                    RecBuf.appendTypedRecord(null);
                    RecBuf.fieldAsInt[0] = lRecordBuffers.fieldAsInt[0];
                    RecBuf.fieldAsString[1] = lRecordBuffers.fieldAsString[1];
                    lRecordBuffers.next();
                }
                // These lists are cleared only after a successful call, so a failed call keeps
                // their earlier contents.
                _viewModel.lstAnosMeses.Clear();
                _viewModel.lstEventos.Clear();
                _viewModel.lstFilterEventos.Clear();
                // With no records, the year list stays empty.
                if (RecBuf.recordCount > 0) {
                    CarregaAnos(RecBuf);
                }
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
            finally
            {
                // The activity indicator is turned off when the load ends, whether or not it
                // succeeded.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void CarregaAnos(PelneRix.Buffer.RPCBuffer pBuf)
        {

            // Rewinds the buffer and reads column 0 of each record as a string to use as the year
            // text.
            pBuf.first();
            while (!pBuf.eof)
            {
                // Fills the view model's lstAno, not the page's lstAno property created in
                // internalInitialize.
                _viewModel.lstAno.Add(new ItemAno
                {
                    Ano = pBuf.fieldAsString[0]
                });
                pBuf.next();
            }
        }

        private void btnNextStep(object pSender, EventArgs pE)
        {
            // Passes the current Ano and Mes values as they are.
            App.pushPage(new ApproveTimesheetManualContratados(_serverContext, _viewModel.Ano, _viewModel.Mes), null);
        }
    }
}
