/*
 * Shows a timesheet-regularization page whose state lives in one view model, which is also the
 * binding context. Initialize loads the contracted people, picks the selected one, then the month
 * and year, then the markings, and finally builds the filtered day list shown in listDias.
 * Changing the month or the divergence toggle rebuilds that list. Tapping a day pushes an events
 * page that shares the same view model.
 */
using PelneRix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheet : ContentPageBase
    {
        readonly RegularizeTimeSheetViewModel _viewModel = new RegularizeTimeSheetViewModel();

        public RegularizeTimeSheet(String pSeverContext) : base(pSeverContext)
        {
            InitializeComponent();
            _viewModel.serverContext = pSeverContext;
            BindingContext = _viewModel;
            listDias.ItemsSource = _viewModel.lstFilterDias;
            // Initialize runs asynchronously after internalInitialize has already returned, so
            // this page turns the indicator off itself in its finally blocks.
            canHideActivityIndicatorAfterInitialize = false;
        }

        protected override Page getScopePage()
        {
            // In the manager view, the scope page receives this page as its target, so setScope
            // below is called back with the chosen person.
            if (App.client.currentView.Equals(PelneRix.Utils.EnumUtils.UserViews.Manager))
            {
                return new Scopes.Focused(serverContext)
                {
                    targetObject = this
                };
            }
            return base.getScopePage();
        }

        public override bool setScope(ScopeInfo pScope)
        {
            // Initialize later matches this Id against CdiContratado to pick the person.
            _viewModel.IdScopeContratadoSelecionado = pScope.Id;
            return true;
        }


        private async void lstMonthsChanged(object pSender, CustomUIComponents.Inputs.YearMonthChangedEventArgs pE)
        {
            // Nothing reloads when the previous year is 0 or 1, or when the value did not change.
            if (pE.oldValue.year > 1)
            {
                if (pE.oldValue != pE.newValue)
                {
                    showOrHideFullPageActivityIndicator(true);
                    try
                    {
                        _viewModel.CdiMesCorrente = pE.newValue.month;
                        _viewModel.DtiAnoCorrente = pE.newValue.year;
                        await _viewModel.CarregaMarcacoes();
                        // Runs after the await, so the day filter works on the newly loaded
                        // markings.
                        _viewModel.CarregaFilterDias();
                    }
                    finally
                    {
                        showOrHideFullPageActivityIndicator(false);
                    }
                }
            }
        }

        protected override bool internalInitialize()
        {
            Initialize();
            return true;
        }

        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {
            App.client.transactionTerminate(_viewModel.Handle, -1);
        }

        async void Initialize()
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                await _viewModel.CarregaContratados();
                if (!App.client.currentView.Equals(PelneRix.Utils.EnumUtils.UserViews.Manager))
                {
                    // Outside the manager view, the first contracted person is used. An empty list
                    // throws here.
                    _viewModel.ContratadoSelecionado = _viewModel.lstContratados[0];
                    Title = _viewModel.lstContratados[0].DssNome;
                }
                else
                {
                    // If no person matches the scope Id, the selection is null and reading DssNome
                    // on the next line throws.
                    _viewModel.ContratadoSelecionado = _viewModel.lstContratados.Where(w => w.CdiContratado == _viewModel.IdScopeContratadoSelecionado).FirstOrDefault();
                    Title = _viewModel.ContratadoSelecionado.DssNome;
                }

                await _viewModel.CarregaMesAno();
                // Sets the picker to the month the view model loaded.
                lstMonths.yearMonth = new CustomUIComponents.Inputs.YearMonth((ushort)_viewModel.DtiAnoCorrente, (ushort)_viewModel.CdiMesCorrente);

                await _viewModel.CarregaMarcacoes();
                _viewModel.CarregaFilterDias();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void btnSomenteDivergencia_StateChanged(object sender, ToggledEventArgs e)
        {
            _viewModel.btnSomenteDivergencia = btnSomenteDivergencia.IsToggled;
            // Only rebuilds the filtered days from markings already loaded. Nothing is fetched
            // again.
            _viewModel.CarregaFilterDias();
        }


        private void listDias_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            _viewModel.DiaSelecionado = (itemLstDias)e.ItemData;
            // Passes this same view model, so the events page sees DiaSelecionado and the rest of
            // the loaded state.
            App.pushPage(new RegularizeTimeSheetEvents(serverContext, _viewModel), null);
        }
    }
}
