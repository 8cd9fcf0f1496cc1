/*
 * Loads the special payslip values for one payment from a remote payslip service and shows them in
 * a Syncfusion list bound to the view model's collection. internalInitialize creates the service
 * and starts initGrid, which initializes the service and then, in a finally block, fetches the
 * values and hides the activity indicator. Tapping an item expands its details and dims the other
 * items. _payslipInfoTapped holds which item is expanded and is shared between the tap handler and
 * the opacity pass.
 */
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.Payslip;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipValuesSpecial : ContentPageBase
    {

        #region private fields

        private IPayslipService _payslip;
        private PayslipInfoSpecial _payslipValues;

        /// <summary>
        /// Payment identifier given to the constructor and later passed to getPayslipSpecialValues.
        /// </summary>
        private int _payment;

        /// <summary>
        /// Item whose details are currently expanded, or null when none is.
        /// </summary>
        PayslipViewModel.PayslipValuesSpecialInfo _payslipInfoTapped;

        #endregion

        public ObservableCollection<PayslipViewModel.PayslipValuesSpecialInfo> lstSpecialFound { get; set; }

        public PayslipViewModel viewModel { get; private set; }

        public PayslipValuesSpecial(String pSeverContext, int pPayment) : base(pSeverContext)
        {
            viewModel = new PayslipViewModel();
            _payment = pPayment;

            InitializeComponent();

            // Binding the list to this collection means the later Clear and Add calls on it update
            // the list directly.
            lstSpecialFounds.ItemsSource = viewModel.payslipValuesSpecial;
        }

        override protected Boolean internalInitialize()
        {

            _payslip = new PayslipRemote(App.client, "", App.client.employeeId);

            try
            {
                // initGrid is async void, so this call returns at its first await, and this catch
                // only sees exceptions thrown before that point.
                initGrid();
            }
            catch (Exception x)
            {
                Helpers.ScreenUtils.showException(x);

                return false;
            }

            return true;
        }

        override protected void internalFinalize(List<Task> pEndTasks) { }

        #region aux

        private async Task GenerateRecebidos()
        {

            clearLastPayslipInfosSpecial();

            // Both requests are started before awaiting, so they run at the same time.
            var specialValuesTask = _payslip.getPayslipSpecialValues(_payment);
            var companyInfoTask = _payslip.getCompanyInfo();

            await Task.WhenAll(specialValuesTask, companyInfoTask).ConfigureAwait(true);


            // When result is false, the message is shown and the list stays empty because it was
            // cleared at the start.
            if (specialValuesTask.Result.result)
            {
                _payslipValues = specialValuesTask.Result.payslipInfo;
                fillPayslipValueSpecialInfoCollection(_payslipValues.values);
            }
            else
            {
                Helpers.ScreenUtils.showException(specialValuesTask.Result.message);
            }
        }

        void fillPayslipValueSpecialInfoCollection(List<PayslipItemValueSpecial> pValues)
        {
            // The refill is posted to the main thread because the collection drives the bound
            // list. Clearing inside the posted action leaves the collection holding only this
            // batch.
            Device.BeginInvokeOnMainThread(() =>
            {
                viewModel.payslipValuesSpecial.Clear();

                foreach (var s in pValues)
                {
                    viewModel.payslipValuesSpecial.Add(new PayslipViewModel.PayslipValuesSpecialInfo(s.id,s.description,s.qty,s.value,s.type,s.discount));
                }
            });

         
        }


        void clearLastPayslipInfosSpecial()
        {
            viewModel.payslipValuesSpecial.Clear();
        }

        #endregion

        #region UI

        async void initGrid()
        {
            try
            {
                var initResult = await _payslip.initialize().ConfigureAwait(true);

                Boolean success = initResult.success;
                String msgErr = initResult.message;

                if (!success)
                {
                    Helpers.ScreenUtils.showException(msgErr);
                    return;
                }

            }
            finally
            {
                // Because this is in finally, the fetch and hiding the indicator still happen when
                // initialization reports failure or throws.
                await GenerateRecebidos();

                showOrHideFullPageActivityIndicator(false);
            }

        }

        /// <summary>
        /// Toggles the expanded item. For example, if A is expanded and B is tapped, A collapses
        /// and B expands. Tapping A again while it is expanded collapses it and leaves no item
        /// selected.
        /// </summary>
        private void lstPayslipValues_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            int previousIndex = -1;

            if (_payslipInfoTapped != null && _payslipInfoTapped.detailsVisible)
            {
                _payslipInfoTapped.detailsVisible = false;
                previousIndex = lstSpecialFounds.DataSource.DisplayItems.IndexOf(_payslipInfoTapped);
            }

            if (pE.ItemData is PayslipViewModel.PayslipValuesSpecialInfo v_info)
            {
                if (v_info != _payslipInfoTapped)
                {
                    _payslipInfoTapped = v_info;

                    _payslipInfoTapped.detailsVisible = true;

                    // This overwrites the index of the item that collapsed, so the refresh
                    // receives the new item's index.
                    previousIndex = lstSpecialFounds.DataSource.DisplayItems.IndexOf(_payslipInfoTapped);
                }
                else
                {
                    _payslipInfoTapped = null;
                }
            }

            // With no selection every item is shown at full opacity. Otherwise every item except
            // the selected one is dimmed to 0.5.
            if (_payslipInfoTapped == null)
            {
                foreach (PayslipViewModel.PayslipValuesSpecialInfo v_info1 in viewModel.payslipValuesSpecial)
                {
                    v_info1.opacity = 1;
                }
            }
            else
            {
                foreach (PayslipViewModel.PayslipValuesSpecialInfo v_info1 in viewModel.payslipValuesSpecial)
                {
                    v_info1.opacity = v_info1 != _payslipInfoTapped ? 0.5 : 1;
                }
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Redraws the list items on the main thread, with previousIndex as the end index,
                // so the detail and opacity changes appear.
                lstSpecialFounds.RefreshListViewItem(-1, previousIndex, false);
            });
        }
        #endregion
    }

}
