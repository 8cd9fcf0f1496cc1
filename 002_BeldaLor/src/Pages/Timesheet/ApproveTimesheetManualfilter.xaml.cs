/*
 * A filter view for a popup that lets the user pick one of three status codes for timesheet
 * entries, shown as three switches of which at most one is on. The constructor sets the three
 * flags from the incoming code before the XAML is built. The switch handlers keep the flags
 * mutually exclusive. Closing writes the chosen code (1, 2 or 3) back to the shared view model and
 * pops the modal page.
 */
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManualfilter : ContentView
    {
        ApproveTimesheetViewModel _viewModel;
        string _serverContext;

        Popup _popup;

        /// <summary>
        /// Public backing field: assigning it directly skips the change notification that the
        /// property below raises.
        /// </summary>
        public bool _isMarcacoesPendentes;
        public bool isMarcacoesPendentes
        {
            get { return _isMarcacoesPendentes; }
            set
            {
                _isMarcacoesPendentes = value;
                OnPropertyChanged("isMarcacoesPendentes");
            }
        }

        public bool _isMarcacoesAprovadas;
        public bool isMarcacoesAprovadas
        {
            get { return _isMarcacoesAprovadas; }
            set
            {
                _isMarcacoesAprovadas = value;
                OnPropertyChanged("isMarcacoesAprovadas");
            }
        }

        public bool _isMarcacoesReprovadas;
        public bool isMarcacoesReprovadas
        {
            get { return _isMarcacoesReprovadas; }
            set
            {
                _isMarcacoesReprovadas = value;
                OnPropertyChanged("isMarcacoesReprovadas");
            }
        }

        IDictionary<string, object> _appProps = Application.Current.Properties;

        public ApproveTimesheetManualfilter(Popup popup, ApproveTimesheetViewModel viewModel, string serverContext, int cdiStatus)
        {
            _popup = popup;
            _viewModel = viewModel;
            _serverContext = serverContext;
            // Bindings that set no explicit source resolve against the view model, not against
            // this view's flag properties.
            BindingContext = _viewModel;

            // A code other than 1, 2 or 3 leaves all three flags false, so every switch starts
            // off.
            if (cdiStatus == 1)
            {
                isMarcacoesPendentes = true;
                isMarcacoesAprovadas = false;
                isMarcacoesReprovadas = false;
            }
            else if (cdiStatus == 2)
            {
                isMarcacoesPendentes = false;
                isMarcacoesAprovadas = true;
                isMarcacoesReprovadas = false;
            }
            else if (cdiStatus == 3)
            {
                isMarcacoesPendentes = false;
                isMarcacoesAprovadas = false;
                isMarcacoesReprovadas = true;
            }

            // The flags are set before the XAML is loaded, so controls created here see the seeded
            // values.
            InitializeComponent();
        }

        /// <summary>
        /// Checks the flags in a fixed order (pending, approved, rejected), and the first true one
        /// wins. If the user has switched every option off, the status falls back to 1. For
        /// example, switching off the only active switch leaves all flags false, which gives
        /// CdiStatus 1.
        /// </summary>
        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            if (isMarcacoesPendentes == true)
            {
                _viewModel.CdiStatus = 1;
            }
            else if (isMarcacoesAprovadas == true)
            {
                _viewModel.CdiStatus = 2;
            }
            else if (isMarcacoesReprovadas == true)
            {
                _viewModel.CdiStatus = 3;
            }
            else
            {
                _viewModel.CdiStatus = 1;
            }
            // The returned task is not awaited, so the handler returns before the modal pop
            // completes.
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Turning a switch on clears the other two flags. Turning it off clears only its own flag,
        /// so all three can end up false. The other two handlers follow the same pattern.
        /// </summary>
        private void SfSwitch1_StateChanged(object sender, Syncfusion.XForms.Buttons.SwitchStateChangedEventArgs e)
        {
            if (e.NewValue == true)
            {
                isMarcacoesPendentes = true;
                isMarcacoesAprovadas = false;
                isMarcacoesReprovadas = false;
            }
            else
            {
                isMarcacoesPendentes = false;
            }

            OnPropertyChanged("SfSwitch1_StateChanged");
        }

        private void SfSwitch2_StateChanged(object sender, Syncfusion.XForms.Buttons.SwitchStateChangedEventArgs e)
        {
            if (e.NewValue == true)
            {
                isMarcacoesPendentes = false;
                isMarcacoesAprovadas = true;
                isMarcacoesReprovadas = false;
            }
            else
            {
                isMarcacoesAprovadas = false;
            }

            OnPropertyChanged("SfSwitch2_StateChanged");
        }

        private void SfSwitch3_StateChanged(object sender, Syncfusion.XForms.Buttons.SwitchStateChangedEventArgs e)
        {
            if (e.NewValue == true)
            {
                isMarcacoesPendentes = false;
                isMarcacoesAprovadas = false;
                isMarcacoesReprovadas = true;
            }
            else
            {
                isMarcacoesReprovadas = false;
            }

            OnPropertyChanged("SfSwitch3_StateChanged");
        }
        /// <summary>
        /// Returns the title label declared in the XAML to callers outside this view.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
