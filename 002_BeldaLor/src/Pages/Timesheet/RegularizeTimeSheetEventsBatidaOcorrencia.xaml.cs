/*
 * Shows a popup step where the user confirms a time for the selected punch and picks an occurrence
 * code from a filtered list. The constructor clears the punch's previous code and refills the view
 * model's shared filtered collection, whose contents depend on whether the punch already has a
 * classification. Tapping a code stores it on the punch, closes this popup and opens the
 * manual-justification popup with the same view model, punch and owner. Closing clears the code
 * instead.
 */
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEventsBatidaOcorrencia : ContentView
    {
        BeldaLor.Pages.PopUp.Popup _popup;
        private RegularizeTimeSheetViewModel _viewModel;
        private itemLstBatidas _batidaSelected;
        private RegularizeTimeSheetEvents _Owner;
        public RegularizeTimeSheetEventsBatidaOcorrencia(BeldaLor.Pages.PopUp.Popup popup, RegularizeTimeSheetViewModel viewModel, itemLstBatidas batidaSelected, RegularizeTimeSheetEvents Owner)
        {
            _popup = popup;
            _viewModel = viewModel;
            _batidaSelected = batidaSelected;
            _Owner = Owner;
            InitializeComponent();

            BindingContext = batidaSelected;
            // The list is bound to the same collection that CarregaListaOcorrencia clears and
            // refills, so the refill shows up in this list.
            listOcorrencia.ItemsSource = _viewModel.lstFilterOcorrenciasMarcacoes;
            // Reset so a code chosen in an earlier visit does not stay on the punch.
            _batidaSelected.CdiOcorrenciaMarcacao = 0;
            CarregaListaOcorrencia();
            // Focus is set when the popup is shown, not in the constructor.
            _popup.onPopupShow += Popup_onPopupShow;
        }

        private void Popup_onPopupShow(object sender, EventArgs e)
        {
            InputTimeField.Focus();
        }

        private void CarregaListaOcorrencia()
        {
            _viewModel.lstFilterOcorrenciasMarcacoes.Clear();
            // A punch with a positive classification id gets the active invalidation reasons;
            // otherwise, for example with an id of 0, it gets the active inclusion reasons.
            if (_batidaSelected.CdiConBatidaRealClassifIt > 0)
            {
                foreach (var item in _viewModel.lstOcorrenciasMarcacoes.Where(w => w.OplDesativado == 0 && w.OplMotivoInvalidacao == 1))
                {
                    _viewModel.lstFilterOcorrenciasMarcacoes.Add(item);
                }
            }
            else
            {
                foreach (var item in _viewModel.lstOcorrenciasMarcacoes.Where(w => w.OplDesativado == 0 && w.OplMotivoInclusao == 1))
                {
                    _viewModel.lstFilterOcorrenciasMarcacoes.Add(item);
                }
            }
        }

        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            // Cancelling leaves the punch with no occurrence code.
            _batidaSelected.CdiOcorrenciaMarcacao = 0;
            listOcorrencia.ItemsSource = null;
            _popup.closePopup();
        }

        private void listOcorrencia_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // An occurrence is accepted only after the entered time is valid.
            if (InputTimeField.TimeIsValid)
            {
                var item  = (itemLstOcorrenciasMarcacoes)e.ItemData;
                _batidaSelected.CdiOcorrenciaMarcacao = item.CdiOcorrenciaMarcacao;
                listOcorrencia.ItemsSource = null;

                // This popup slides out to the left while the next one slides in from the right.
                _popup.animationType = PopUp.PopupAnimationType.patSlideFromLeft;
                _popup.closePopup();

                // Sized from the main page, e.g. 800 × 400 gives 680 × 380.
                var JustificativaManual = new PopUp.Popup(sender)
                {
                    HeightRequest = (App.Current.MainPage.Height * 0.85),
                    WidthRequest = (App.Current.MainPage.Width * 0.95),
                    animationType = PopUp.PopupAnimationType.patSlideFromRight
                };
                JustificativaManual.contentTemplate = new DataTemplate(() => new RegularizeTimeSheetEventsBatidaJustificativaManual(JustificativaManual, _viewModel, _batidaSelected, _Owner));
                JustificativaManual.showPopup();
            }
            else
            {
                // In this branch the time is invalid, so the punch is always flagged as invalid.
                _batidaSelected.BatidaInvalida = !InputTimeField.TimeIsValid;
            }
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
