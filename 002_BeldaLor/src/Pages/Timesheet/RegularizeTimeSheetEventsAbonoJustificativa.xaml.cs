/*
 * Shows the justifications that match the view model's selected abono event, and opens a popup to
 * fill in the chosen one. On initialization the page rebuilds the shared filtered list from the
 * full event–justification list, then adds two fixed entries: one for a manual justification and
 * one flagged for ID. Tapping a row stores it as the selected justification and opens the manual
 * or ID popup, depending on that flag. Both popups receive the same view model, so the page and
 * the popups share state through it.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BeldaLor.Pages.PopUp.Popup;
using Xamarin.CommunityToolkit.Extensions;
using ZXing;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularizeTimeSheetEventsAbonoJustificativa : ContentPageBase
    {
        RegularizeTimeSheetViewModel _viewModel;
        string _severContext;
        public RegularizeTimeSheetEventsAbonoJustificativa(string pSeverContext, RegularizeTimeSheetViewModel viewModel)
            : base(pSeverContext)
        {
            _viewModel = viewModel;
            _severContext = serverContext;
            InitializeComponent();

            this.BindingContext = _viewModel;
            // The list is bound to the same collection instance that carregaJustificativa clears
            // and refills in place. Replacing that instance on the view model would leave this
            // list showing the old one.
            listJustificativa.ItemsSource = _viewModel.lstFilterEventosPontoxJustifsPonto;
            this.Title = LocalizationExtension.getDisplayString("TrocaEvento");
        }

        protected override bool internalInitialize()
        {
            // Loading happens here rather than in the constructor, and returning true lets
            // initialization go on.
            carregaJustificativa(this);
            return true;
        }

        /// <summary>
        /// Nothing is released here, because the page holds no resources of its own beyond the
        /// shared view model.
        /// </summary>
        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {
        }

        void carregaJustificativa(object pSender)
        {
            _viewModel.lstFilterEventosPontoxJustifsPonto.Clear();
            // Only pairs whose CdiEventoPontoOrigem equals the selected abono event's
            // CdiEventoPonto are kept. This needs EventoAbonoSelecionado to be set whenever the
            // full list has items. If it is null, the predicate throws.
            foreach (itemLstEventosPontoxJustifsPonto item in _viewModel.lstEventosPontoxJustifsPonto.Where(w => w.CdiEventoPontoOrigem == _viewModel.EventoAbonoSelecionado.CdiEventoPonto))
            {
                _viewModel.lstFilterEventosPontoxJustifsPonto.Add(item);
            }
            // Both fixed entries use zero for every code. They are told apart only by
            // OplJustificaID, which is false here and true on the next entry.
            _viewModel.lstFilterEventosPontoxJustifsPonto.Add(new itemLstEventosPontoxJustifsPonto()
            {
                CdiEventoPontoOrigem = 0,
                CdiEventoPontoxJustifPonto = 0,
                CdiJustificativaPonto = 0,
                D1sJustificativaPonto = LocalizationExtension.getDisplayString("JustificativaManual"),
            });
            _viewModel.lstFilterEventosPontoxJustifsPonto.Add(new itemLstEventosPontoxJustifsPonto()
            {
                CdiEventoPontoOrigem = 0,
                CdiEventoPontoxJustifPonto = 0,
                CdiJustificativaPonto = 0,
                D1sJustificativaPonto = LocalizationExtension.getDisplayString("JustificativaID"),
                OplJustificaID = true,
            });
            // Selects the first entry whose CdiEventoPontoxJustifPonto is zero. When no matched
            // pair has that code, this is the manual entry just added.
            _viewModel.JustificativaSelecionado = _viewModel.lstFilterEventosPontoxJustifsPonto.Where(w => w.CdiEventoPontoxJustifPonto == 0).FirstOrDefault();
            if (_viewModel.lstFilterEventosPontoxJustifsPonto.Count == 1)
            {
                if (_viewModel.JustificativaSelecionado.OplJustificaID)
                {
                    openJustificativaID(pSender);
                }
                else
                {
                    openJustificativaManual(pSender);
                }
            }
        }

        private void listJustificativa_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // ItemData is cast directly, so every row must be an itemLstEventosPontoxJustifsPonto.
            // The choice is written to the view model before the popup opens, so the popup reads
            // it from there.
            _viewModel.JustificativaSelecionado = (itemLstEventosPontoxJustifsPonto)e.ItemData;
            if (_viewModel.JustificativaSelecionado.OplJustificaID)
            {
                openJustificativaID(sender);
            }
            else
            {
                openJustificativaManual(sender);
            }
        }

        void openJustificativaManual(object pSender)
        {
            // The popup takes 85% of the main page's height and 95% of its width. For example, a
            // 800×400 page gives 680×380.
            Popup JustificativaManual = new Popup(pSender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight,
            };

            // The content is built by the DataTemplate when the popup uses it. The popup instance
            // is passed in so the inner page can refer to the popup that hosts it.
            JustificativaManual.contentTemplate = new DataTemplate(() =>
            {
                return new RegularizeTimeSheetEventsAbonoJustificativaManual(JustificativaManual, _viewModel, _severContext);
            });
            JustificativaManual.showPopup();
        }

        void openJustificativaID(object pSender)
        {
            Popup JustificativaID = new Popup(pSender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight,
            };

            JustificativaID.contentTemplate = new DataTemplate(() =>
            {
                return new RegularizeTimeSheetEventsAbonoJustificativaID(JustificativaID, _viewModel, _severContext);
            });
            JustificativaID.showPopup();
        }
    }
}
