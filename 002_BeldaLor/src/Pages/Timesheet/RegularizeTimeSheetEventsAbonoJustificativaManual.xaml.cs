/*
 * Collects a manual justification text for the selected timesheet event inside a popup, and
 * remembers the last entry in the application properties so it can be reused. The constructor
 * loads any existing Base64 image attachment into the shared view model before binding. Next
 * copies the text into that view model, stores it, closes the popup and opens the attachment page,
 * telling it whether an image already existed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Pages.PopUp;
using System.Collections.Generic;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEventsAbonoJustificativaManual : ContentView
    {
        PopUp.Popup _popup;
        RegularizeTimeSheetViewModel _viewModel;

        string _serverContext;

        /// <summary>
        /// Application-wide property bag; the last justification is kept here under a fixed key and
        /// written out by SavePropertiesAsync.
        /// </summary>
        IDictionary<string, object> _appProps = Application.Current.Properties;

        public RegularizeTimeSheetEventsAbonoJustificativaManual(Popup popup, RegularizeTimeSheetViewModel viewModel, string serverContext)
        {
            _popup= popup;
            _viewModel = viewModel;
            if (_viewModel.EventoPontoSelecionado.DsbJustificativaManualImagem != "")
            {
                _viewModel.AnexoAbono = _viewModel.EventoPontoSelecionado.DsbJustificativaManualImagem;
                // Decoding is deferred: the stream factory reads AnexoAbono only when the image
                // actually loads.
                _viewModel.ImagemAnexoAbono = ImageSource.FromStream(() =>
                {
                    return new System.IO.MemoryStream(System.Convert.FromBase64String(_viewModel.AnexoAbono));
                });
            }
            _serverContext = serverContext;
            BindingContext = viewModel;
            InitializeComponent();
        }
        private void ClosePopup_Tapped(System.Object sender, System.EventArgs e)
        {
            _popup.closePopup();
        }

        private void Next_Clicked(System.Object sender, System.EventArgs e)
        {
            _appProps["lastManualJustification"] = JustifManual.Text;
            _viewModel.JustificativaManual = JustifManual.Text;
            // The save is not awaited, so navigation goes ahead without waiting for the properties
            // to be written.
            Application.Current.SavePropertiesAsync();
            _popup.closePopup();
            App.pushPage(new RegularizeTimeSheetEventsAbonoAnexo(_serverContext, _viewModel, _viewModel.EventoPontoSelecionado.DsbJustificativaManualImagem != ""), null);
        }

        private void btnRepetirJustificativa_StateChanged(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                object lastJustification;
                // If the key is absent, lastJustification stays null and the text is left alone;
                // switching the toggle off also leaves the text unchanged.
                _appProps.TryGetValue("lastManualJustification", out lastJustification);
                if (lastJustification != null)
                {
                    JustifManual.Text = lastJustification.ToString();
                }
            }
        }

		public VisualElement getTitleElement()
		{
			return lblTitulo;
		}
	}
}
