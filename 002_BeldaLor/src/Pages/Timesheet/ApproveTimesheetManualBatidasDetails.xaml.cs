/*
 * Shows one manual clock entry inside a popup and lets the user approve or reject it on the
 * server. The constructor stores the entry's values and the shared view model, then builds the
 * XAML. Each button handler packs the same request layout into an RPCBuffer and passes it to
 * AproveReprove, which runs a single server transaction. On success it shows a toast and closes
 * the modal page; on failure it shows the server's exception message.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.Buffer;
using PelneRix.Client;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManualBatidasDetails : ContentView
    {
        /// <summary>
        /// Shared view model, also used as the binding context; its Mes, Ano and CdiStatus go into
        /// every request built here.
        /// </summary>
        ApproveTimesheetViewModel _viewModel;
        /// <summary>
        /// Passed unchanged to the server transaction as its context.
        /// </summary>
        string _serverContext;
        Popup _popup;
        public string _Nome;
        public DateTime _Data;
        public string _Hora;
        public string _Justify;
        public string _Status;
        public string Nome
        {
            get => _Nome;
            set
            {
                _Nome = value;
                OnPropertyChanged(Nome);
            }
        }
        public DateTime Data
        {
            get => _Data;
            set
            {
                _Data = value;
            }
        }
        public string Hora
        {
            get => _Hora;
            set
            {
                _Hora = value;
                OnPropertyChanged(Hora);
            }
        }
        public string Justify
        {
            get => _Justify;
            set
            {
                _Justify = value;
                OnPropertyChanged(Justify);
            }
        }
        public string Status
        {
            get => _Status;
            set
            {
                _Status = value;
                OnPropertyChanged(Status);
            }
        }
        public int _CdiConBatidaRealClassifIt;
        /// <summary>
        /// Identifier of the clock entry, written as the last field of both approve and reject
        /// requests.
        /// </summary>
        public int CdiConBatida
        {
            get => _CdiConBatidaRealClassifIt;
            set
            {
                _CdiConBatidaRealClassifIt = value;
            }
        }
        /// <summary>
        /// Application-wide persisted properties; Add_Clicked clears one key here.
        /// </summary>
        IDictionary<string, object> _appProps = Application.Current.Properties;
        /// <summary>
        /// Values are assigned before InitializeComponent, so they are already set when the XAML is
        /// built. BindingContext is the view model, not this view.
        /// </summary>
        public ApproveTimesheetManualBatidasDetails(Popup popup,
													ApproveTimesheetViewModel viewModel,
													string serverContext,
                                                    string nome,
                                                    DateTime data,
                                                    string hora,
                                                    string justificativa,
                                                    string status,
                                                    int CdiConBatidaRealClassifIt,
													int cdiStatus)
        {
            _popup = popup;
            _viewModel = viewModel;
            _serverContext = serverContext;
            BindingContext = _viewModel;
            Nome = nome;
            Data = data;
            Hora = hora;
            Justify = justificativa;
            Status = status;
            // Writes into the shared view model, so later requests read this status, and so does
            // any other code holding the same view model.
            _viewModel.CdiStatus = cdiStatus;
            CdiConBatida = CdiConBatidaRealClassifIt;
            InitializeComponent();
        }
        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
        private void Add_Clicked(object sender, System.EventArgs e)
        {
            // Clears the saved manual justification and persists the change before closing the
            // modal.
            _appProps["lastManualJustification"] = "";
            Application.Current.SavePropertiesAsync();
            Navigation.PopModalAsync();
        }
        /// <summary>
        /// The request fields are a leading code, a count, an empty string, month, year, status,
        /// and the entry id. The order must match what the server reads.
        /// </summary>
        void OnAproveClick(object sender, EventArgs e)
        {
            RPCBuffer b = new RPCBuffer();
            b.rewrite(true);
            b.writeIntField(true, 68187);
            b.writeIntField(false, 3);
            b.writeStringField(false, "");
            b.writeIntField(false, _viewModel.Mes);
            b.writeIntField(false, _viewModel.Ano);
            b.writeIntField(false, _viewModel.CdiStatus);//cdiStatus
            b.writeIntField(true, CdiConBatida); // cdiConBatidaRealClassifIt
            AproveReprove(b, 0);
        }
        /// <summary>
        /// Same layout as OnAproveClick, with only the leading code and the tipo value changed.
        /// </summary>
        void OnReproveClick(object sender, EventArgs e)
        {
            RPCBuffer b = new RPCBuffer();
            b.rewrite(true);
            b.writeIntField(true, 68188);
            b.writeIntField(false, 3);
            b.writeStringField(false, "");
            b.writeIntField(false, _viewModel.Mes);
            b.writeIntField(false, _viewModel.Ano);
            b.writeIntField(false, _viewModel.CdiStatus);//cdiStatus
            b.writeIntField(true, CdiConBatida); // cdiConBatidaRealClassifIt
            AproveReprove(b, 1);
        }
        /// <summary>
        /// Sends the buffer as a single request under one id and expects a reply under that same
        /// id. A tipo of 0 shows the approval toast; any other value shows the rejection toast.
        /// </summary>
        private async void AproveReprove(RPCBuffer buf, int tipo)
        {
            RequestPair[] requestBufs = new RequestPair[]{
                new RequestPair(1896153353u,buf)
            };
            (ExecutionResult result, uint _, RequestPair[] _, string exceptionMessage) = await App.client.simpleTransactionExecute("AprovacaoMarcacoesManuais", _serverContext, requestBufs, new uint[] { 1896153353u });
            if (result == ExecutionResult.reOK)
            {
                if(tipo == 0)
                    ScreenUtils.showOkToast("As marcações foram aprovadas", 5000);
                else 
                    ScreenUtils.showOkToast("As marcações foram reprovadas", 5000);
                // The modal closes only on success.
                await Navigation.PopModalAsync();
            }
            else
            {
                // On failure the modal stays open, so the user can try again.
                ScreenUtils.showException(exceptionMessage);
            }
        }
        /// <summary>
        /// Gives callers the title label defined in the XAML.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
