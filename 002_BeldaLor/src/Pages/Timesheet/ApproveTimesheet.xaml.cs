/*
 * Lists one contracted person's time-clock events that wait for approval, and lets the user
 * approve or reject them one at a time or for a whole month. The scope chosen in the
 * PendingApprove page is copied into the view model by setScope, and its Id is then used to fetch
 * the events through App.client. Each loaded record becomes an ItemEvento in the full list, its
 * year and month feed the month selector, and only the selected month's events are copied into the
 * bound list. Every approve or reject action writes a header and one event into an RPCBuffer,
 * sends it, and reloads everything on success.
 */
using PelneRix.Utils;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using BeldaLor.Pages;
using BeldaLor.Pages.PopUp;
using BeldaLor.Pages.Scopes;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.Models;
using PelneRix.Buffer;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheet : ContentPageBase
    {
        private readonly ApproveTimesheetViewModel _viewModel;
        /// <summary>
        /// Created by getScopePage; internalFinalize calls initGrid on it.
        /// </summary>
        public BeldaLor.Pages.Scopes.PendingApprove _ScopePending;

        public ApproveTimesheet(string pSeverContext) : base(pSeverContext)
        {
            _viewModel = new ApproveTimesheetViewModel();
            InitializeComponent();
            // The list is bound to the filtered collection once; FilterEvents clears and refills
            // that same instance instead of replacing it, so the binding keeps working.
            lstEvents.ItemsSource = this._viewModel.lstFilterEventos;
            BindingContext = _viewModel;
        }

        protected override Page getScopePage()
        {
            _ScopePending = new BeldaLor.Pages.Scopes.PendingApprove(serverContext);
            // Gives the scope page a reference back to this page.
            _ScopePending.targetObject = this;
            return _ScopePending;
        }

        public override bool setScope(ScopeInfo pScope)
        {
            // The scope Id becomes the contracted person's code, used by both the load call and
            // the approve calls.
            _viewModel.CdiContratado = pScope.Id;
            _viewModel.DssNome = pScope.Name;
            _viewModel.DssCargo = pScope.Detail;
            _viewModel.DsbFoto = pScope.Image;
            this._scope = pScope;
            return true;
        }

        private void lstMonthsChanged(object pSender, YearMonthChangedEventArgs pE)
        {
            // Only a real change of month refilters; reporting the same year and month again does
            // nothing.
            if (pE.newValue != pE.oldValue)
            {
                FilterEvents(pE.newValue.year, pE.newValue.month);
            }
        }

        protected override bool internalInitialize()
        {
            // Keeps the full-page indicator visible after initialization; CarregaBuffer hides it
            // once its asynchronous load has ended.
            this.canHideActivityIndicatorAfterInitialize = false;
            CarregaBuffer();
            return true;
        }

        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {
            // Detaches the month handler and resets the scope page's grid when this page closes.
            lstMonths.yearMonthChanged -= lstMonthsChanged;
            _ScopePending.initGrid();
        }

        private async void CarregaBuffer()
        {
            var b = await App.client.getEventWaitingApprove(_viewModel.CdiContratado, this.serverContext);
            // All three lists are cleared first, so a reload after an approval replaces the old
            // data; with zero records they simply stay empty.
            _viewModel.lstAnosMeses.Clear();
            _viewModel.lstEventos.Clear();
            _viewModel.lstFilterEventos.Clear();
            if (b.recordCount > 0)
            {
                // Events must be loaded before the months, because CarregaAnosMeses ends by
                // filtering lstEventos.
                CarregaListaEvento(b);
                CarregaAnosMeses(b);
            }
            showOrHideFullPageActivityIndicator(false);
        }

        private void CarregaAnosMeses(RPCBuffer pBuf)
        {
            pBuf.first();
            while (!pBuf.eof)
            {
                // One YearMonth is added per record, built from field 1 (year) and field 2
                // (month).
                _viewModel.lstAnosMeses.Add(new YearMonth(Convert.ToUInt16(pBuf.fieldAsInt[1]), Convert.ToUInt16(pBuf.fieldAsInt[2])));
                pBuf.next();
            }
            lstMonths.updateScope();
            // Selects the last month and then filters explicitly, so the visible list is filled
            // without depending on a change event.
            lstMonths.gotoLast();
            FilterEvents(lstMonths.yearMonth.year, lstMonths.yearMonth.month);
        }

        private void CarregaListaEvento(RPCBuffer pBuf)
        {
            pBuf.first();
            while (!pBuf.eof)
            {
                string vQtnEvento = FormatQtnEvento(pBuf.fieldAsFloat[6]);
                // Field layout: 0 record id, 1 year, 2 month, 3 date, 4 event code, 5 description,
                // 6 quantity in decimal hours. Field 7, the attachment, is read only when the
                // buffer has it; otherwise an empty array is stored, which lets
                // LstEvents_ItemTapped test Length.
                _viewModel.lstEventos.Add(new ItemEvento() { CdiConRCDiaPontoEvento = pBuf.fieldAsInt[0], DtiAno = pBuf.fieldAsInt[1], CdiMes = pBuf.fieldAsInt[2], DtdDataDia = pBuf.fieldAsDateTime[3], FormatDtdDataDia = pBuf.fieldAsDateTime[3].Day.ToString("00") + " / " + App.currentCultureInfo.DateTimeFormat.GetMonthName(pBuf.fieldAsDateTime[3].Month), CdiEventoPonto = pBuf.fieldAsInt[4], DssEventoPonto = pBuf.fieldAsString[5], FormatQtnEventoPonto_Jus = vQtnEvento, QtnEventoPonto_Jus = pBuf.fieldAsFloat[6], ArbArquivoAnexo = pBuf.fieldCount > 7 ? pBuf.fieldAsByteArray[7] : new byte[0] });
                pBuf.next();
            }
        }

        private string FormatQtnEvento(double pQtnEvento)
        {
            // Splits decimal hours into whole hours and minutes: 7.5 gives 7 and (7.5 - 7) * 60 =
            // 30, formatted as "07:30".
            double workHHDouble = Math.Truncate(pQtnEvento);
            double workMMDouble = (pQtnEvento - workHHDouble) * 60;
            return workHHDouble.ToString("00") + ":" + workMMDouble.ToString("00");
        }

        /// <summary>
        /// Filtro Mês/Ano
        /// </summary>
        private void FilterEvents(int pYear, int pMonth)
        {
            // Matches on both month and year, so the same month in different years stays separate.
            List<ItemEvento> vFiltrado = _viewModel.lstEventos.Where(w => w.CdiMes == pMonth && w.DtiAno == pYear).ToList();
            _viewModel.lstFilterEventos.Clear();
            foreach (ItemEvento item in vFiltrado)
            {
                _viewModel.lstFilterEventos.Add(item);
            }
        }

        private void But_ApproveClick(object sender, EventArgs e)
        {
            BindableObject vTemp = sender as BindableObject;
            if (vTemp != null)
            {
                ItemEvento vItem = vTemp.BindingContext as ItemEvento;
                if (vItem != null)
                {
                    using (RPCBuffer vCdsAprovaEvento = new RPCBuffer())
                    {
                        // The approve handlers pass transaction 30146 and the disapprove handlers
                        // pass 30147; true marks a single-event request.
                        FillHeaderApprove(vCdsAprovaEvento, 30146, true);
                        FillBufApprove(vCdsAprovaEvento, vItem);
                        DoApproveDisapprove(vCdsAprovaEvento);
                    }
                }
            }
        }

        private void But_DisapproveClick(object sender, EventArgs e)
        {
            BindableObject vTemp = sender as BindableObject;
            if (vTemp != null)
            {
                ItemEvento vItem = vTemp.BindingContext as ItemEvento;
                if (vItem != null)
                {
                    using (RPCBuffer vCdsAprovaEvento = new RPCBuffer())
                    {
                        FillHeaderApprove(vCdsAprovaEvento, 30147, true);
                        FillBufApprove(vCdsAprovaEvento, vItem);
                        DoApproveDisapprove(vCdsAprovaEvento);
                    }
                }
            }
        }

        private async void But_ApproveAllClick(object sender, EventArgs e)
        {
            // Does nothing when the selected month has no events, and otherwise acts only after
            // the user confirms.
            if (_viewModel.lstFilterEventos.Count > 0 &&
                await DisplayAlert(App.shortAppName, Translation.getValueFromResource("ApproveAllConfirmation"), Translation.getValueFromResource("Proceed"), Translation.getValueFromResource("Cancel")))
            {
                using (RPCBuffer vCdsAprovaEvento = new RPCBuffer())
                {
                    FillHeaderApprove(vCdsAprovaEvento, 30146, false);
                    // Only the first visible event is written; with the header flag false, the
                    // request sends that one event together with the selected month and year that
                    // DoApproveDisapprove passes.
                    FillBufApprove(vCdsAprovaEvento, _viewModel.lstFilterEventos[0]);
                    DoApproveDisapprove(vCdsAprovaEvento);
                }
            }
        }

        private async void But_DisapproveAllClick(object sender, EventArgs e)
        {
            if (_viewModel.lstFilterEventos.Count > 0 &&
                await DisplayAlert(App.shortAppName, Translation.getValueFromResource("DisapproveAllConfirmation"), Translation.getValueFromResource("Proceed"), Translation.getValueFromResource("Cancel")))
            {
                using (RPCBuffer vCdsAprovaEvento = new RPCBuffer())
                {
                    FillHeaderApprove(vCdsAprovaEvento, 30147, false);
                    FillBufApprove(vCdsAprovaEvento, _viewModel.lstFilterEventos[0]);
                    DoApproveDisapprove(vCdsAprovaEvento);
                }
            }
        }

        private void FillHeaderApprove(RPCBuffer pBuf, int pIdTransaction, bool pIsSingleAprove)
        {
            pBuf.writeIntField(true, pIdTransaction);
            // A single-event request is flagged 2 and a whole-month request is flagged 1.
            pBuf.writeIntField(false, pIsSingleAprove ? 2 : 1);
            pBuf.writeStringField(false, "00:00");
        }

        private void FillBufApprove(RPCBuffer pBuf, ItemEvento pItem)
        {
            // Like the header, the record opens with true on its first field. The remaining fields
            // follow in sequence, with a fixed 1 and an empty string between the event code and
            // the date.
            pBuf.writeIntField(true, pItem.DtiAno);
            pBuf.writeIntField(false, pItem.CdiMes);
            pBuf.writeIntField(false, _viewModel.CdiContratado);
            pBuf.writeIntField(false, pItem.CdiEventoPonto);
            pBuf.writeIntField(false, 1);
            pBuf.writeStringField(false, "");
            pBuf.writeDateTimeField(false, pItem.DtdDataDia);
            pBuf.writeFloatField(false, pItem.QtnEventoPonto_Jus);
            pBuf.writeIntField(false, pItem.CdiConRCDiaPontoEvento);
        }

        private async void DoApproveDisapprove(RPCBuffer pBuf)
        {
            showOrHideFullPageActivityIndicator(true);
            // The month and year sent with the request come from the month selector, not from the
            // event in the buffer.
            try
            {
                (bool vResult, string vResultMessage) = await App.client.doApproveEvents(pBuf, this.serverContext, _viewModel.CdiContratado, (int)lstMonths.yearMonth.month, (int)lstMonths.yearMonth.year);
                if (vResult)
                {
                    // On success the whole page reloads from the server, which refreshes both the
                    // months and the events.
                    CarregaBuffer();
                }
                else
                {
                    Helpers.ScreenUtils.showException(vResultMessage);
                }
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void LstEvents_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var itemSelected = (ItemEvento)e.ItemData;
            // Only events with an attachment open a popup; records without field 7 carry an empty
            // array here.
            if (itemSelected.ArbArquivoAnexo.Length > 0)
            {
                // The variable is declared before it is assigned, so the template lambda below can
                // capture the popup and pass it to the attachment view.
                Popup Anexo = null;
                Anexo = new Popup(sender)
                {
                    HeightRequest = Application.Current.MainPage.Height * .85,
                    WidthRequest = Application.Current.MainPage.Width * .95,
                    animationType = PopupAnimationType.patSlideFromRight
                };
                // The attachment view is built from this template, receiving the attachment bytes,
                // the popup and the event description.
                Anexo.contentTemplate = new DataTemplate(() =>
                {
                    return new ApproveTimesheetAttachment(itemSelected.ArbArquivoAnexo, Anexo, itemSelected.DssEventoPonto);
                });
                Anexo.showPopup();
            }
        }
    }
}
