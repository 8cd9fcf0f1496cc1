/*
 * Presents a list of justification types for a shared timesheet view model and routes the user on
 * tap. The constructor binds the page to that view model and fills the list. A tap records the
 * chosen item on the view model and sets its TipoJustificativa flag. Code 0 then pushes the
 * RegularizeTimeSheetEventsAbono page, and any other code opens a popup for manual entry.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEventsTypes : ContentPageBase
    {
        RegularizeTimeSheetViewModel _viewModel;

        private string _severContext = "";

        public RegularizeTimeSheetEventsTypes(string pSeverContext, RegularizeTimeSheetViewModel viewModel)
           : base(pSeverContext)
        {
            _viewModel = viewModel;
            // Reads the context back from the base class after its constructor has run, so the
            // popup gets the same value the base stored.
            _severContext = this.serverContext;
            InitializeComponent();
            this.BindingContext = _viewModel;

            // Item code 1 is always offered, and code 0 only when the selected contractor's
            // OplAcessoAbono is true.
            var TipoEventosPonto = new List<itemLstEventosPontoxJustifsPonto>();
			TipoEventosPonto.Add(new itemLstEventosPontoxJustifsPonto(1, this.getDisplayString("JustificatEventDay")));
            if (_viewModel.ContratadoSelecionado.OplAcessoAbono)
            {
                TipoEventosPonto.Add(new itemLstEventosPontoxJustifsPonto(0, this.getDisplayString("TrocaEvento")));
            }
            listJustificativa.ItemsSource = TipoEventosPonto;
            Title = BeldaLor.Helpers.LocalizationExtension.getDisplayString("SelectJustification");
        }

		/// <summary>
		/// Needs no setup beyond the constructor, so it always reports success.
		/// </summary>
		protected override bool internalInitialize()
		{
			return true;
		}

		protected override void internalFinalize(List<Task> pEndTasks)
		{
		}

		private void listJustificativa_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            _viewModel.JustificativaSelecionado = (itemLstEventosPontoxJustifsPonto) e.ItemData;
            // Only code 0 navigates to a page, and every other code falls through to the popup.
            if (_viewModel.JustificativaSelecionado.CdiJustificativaPonto == 0)
            {
                _viewModel.TipoJustificativa = false;
                App.pushPage( new RegularizeTimeSheetEventsAbono(serverContext, _viewModel), null);
                return;
            }
            else
            {
                _viewModel.TipoJustificativa = true;
                openJustificativaManual(sender);

            }
        }

        private void openJustificativaManual(Object pSender)
        {
            // Sized from the current main page, so an 800-unit-high page gives a 680-unit-high
            // popup.
            var JustificativaManual = new Pages.PopUp.Popup(pSender)
            {
                HeightRequest = Application.Current.MainPage.Height * .85,
                WidthRequest = Application.Current.MainPage.Width * .95,
                animationType = PopupAnimationType.patSlideFromRight
            };

            // The template passes the popup itself, so the content view can reach it.
            JustificativaManual.contentTemplate = new DataTemplate(() =>
            {
                return new RegularizeTimeSheetEventsAbonoJustificativaManual(JustificativaManual, _viewModel, _severContext);
            });

            JustificativaManual.showPopup();
        }
    }
}
