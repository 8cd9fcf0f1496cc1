/*
 * Shows a popup form where the user types a manual justification for one selected punch, bound
 * directly to that punch item. Cancelling resets the punch's occurrence code to 0 and closes.
 * Saving blocks blank text when the view model requires a note, stores the trimmed text on the
 * punch, closes the popup and then notifies the owner page.
 */
using BeldaLor.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEventsBatidaJustificativaManual : ContentView
    {
        private PopUp.Popup _popup;
        private RegularizeTimeSheetViewModel _viewModel;
        private itemLstBatidas _batidaSelected;
        private RegularizeTimeSheetEvents _Owner;

        public RegularizeTimeSheetEventsBatidaJustificativaManual(PopUp.Popup popup, RegularizeTimeSheetViewModel viewModel, itemLstBatidas batidaSelected,
            RegularizeTimeSheetEvents Owner)
        {
            _popup = popup;
            _viewModel = viewModel;
            _batidaSelected = batidaSelected;
            _Owner = Owner;
            InitializeComponent();
            BindingContext = batidaSelected;
        }

        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            // Cancelling clears the occurrence code picked for this punch, so nothing is left
            // half-applied.
            _batidaSelected.CdiOcorrenciaMarcacao = 0;
            _popup.closePopup();
        }


        private async void Salvar(object sender, EventArgs e)
        {
            // A whitespace-only entry counts as blank, but only when the view model requires a
            // note.
            if (String.IsNullOrWhiteSpace(JustifManual.Text) && _viewModel.ObrigarObservacao)
            {
                await _Owner.DisplayAlert("Alerts".getDisplayString(), "JustificationMandatory".getDisplayString(), "Ok".getDisplayString());
                return;
            }                

            // A null entry is stored as an empty string.
            _batidaSelected.DssMotivoStatusMarcacao = JustifManual.Text == null ? "" : JustifManual.Text.Trim();

            _popup.closePopup();

            // The owner is notified only after the popup has closed.
            _Owner.OcorrenciaBatida_onPopupClose();
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
