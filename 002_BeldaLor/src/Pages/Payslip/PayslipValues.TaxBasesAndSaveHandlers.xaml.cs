/*
 * Handles events on a payslip values page. Tapping the calculation-bases bar collapses the
 * tax-bases list and hands the page's calculation-bases title to controlValuesPayslipTaxBasis. The
 * save button copies the current payslip field configuration into the shared user options list,
 * keyed by user and the "payslipColumnsConfiguration" row key. A confirmation message follows each
 * successful save.
 */
using PelneRix.Classes.Indicator;
using PelneRix.Components;
using PelneRix.Components.Inputs;
using PelneRix.Components.Pickers;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.Payslip.__Partial;
using BeldaLor.Pages.Payslip.__Partial.Rules;
using BeldaLor.Pages.Shared.__Partial.Models;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        #region Declarations
        ObservableCollection<classTaxBasis> taxBasisCollection;
        ObservableCollection<classSpecialFound> specialFoundsCollection;
        #endregion

        #region Constructor
        public PayslipValues()
        {
            InitializeComponent();
            // The tax-bases list starts collapsed, with a visible height of zero.
            lstPayslipTaxBases.VisibleHeight = 0;
        }
        #endregion

        #region Methods

        #region layTaxBases_Tapped
        private async void layTaxBases_Tapped(object sender, EventArgs e)
        {
            try
            {
                indActivity.IsRunning = true;

                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            finally
            {
                indActivity.IsRunning = false;
            }
        }
        #endregion

        #region btnSpecialFunds
        public void btnSpecialFunds(object sender, EventArgs e)
        {
        }
        #endregion

        #region layCalculationsBasesBar_Tapped
        public void layCalculationsBasesBar_Tapped(object sender, EventArgs e)
        {
            try
            {
                indActivity.IsRunning = true;

                // BeginInvokeOnMainThread queues the block, so the finally block can switch the
                // indicator off before the block runs.
                Device.BeginInvokeOnMainThread(() =>
                {

                    // The list is collapsed and the margin reset before
                    // controlValuesPayslipTaxBasis runs with the calculation-bases title.
                    lstPayslipTaxBases.VisibleHeight = 0;
                    layTaxBases.Margin = new Thickness(0, 0);

                    controlValuesPayslipTaxBasis(Controller.payslipValuesCalculationBasesTitle);
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                indActivity.IsRunning = false;
            }
        }
        #endregion

        #region lstPayslipTaxBases_ItemSelected

        private void lstPayslipTaxBases_ItemSelected(object sender, Syncfusion.ListView.XForms.ItemSelectedEventArgs e)
        {
        }
        #endregion

        #region btnSave_Clicked
        private void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The options list is created on first save, so the Where lookup and Add below
                // never run against null.
                if (classGlobalSettings.userOptions == null)
                {
                    classGlobalSettings.userOptions = new List<classOptionsModel>();
                }

                // When no field configuration is loaded, nothing is stored and no message appears.
                if (classConfiguration.lstFieldToPayslip != null)
                {
                    var values = classConfiguration.lstFieldToPayslip.fieldToPayslip;

                    // The lookup takes the first entry that matches both the current user and the
                    // row key, so entries for other users are left alone.
                    var code = classGlobalSettings.userOptions
                        .Where(w => w.userId == classGlobalSettings.userId && w.rowKey == "payslipColumnsConfiguration").FirstOrDefault();

                    // One entry is kept per user and key. The first save for a user adds an entry,
                    // and later saves for that user reach the else branch.
                    if (code == null)
                    {
                        classGlobalSettings.userOptions.Add(new classOptionsModel
                        {
                            active = true,
                            rowKey = "payslipColumnsConfiguration",
                            rowValue = values,
                            userId = classGlobalSettings.userId,
                            formName = this.GetType().Name,
                            subFormName = "payslipColumnsConfiguration",
                            companyId = classGlobalSettings.companyPs,
                            moduleId = "user"
                        });
                    }
                    else
                    {
                        // Only the stored value changes; the active flag, form names, company and
                        // module stay as they were when the entry was added.
                        code.rowValue = values;
                    }

                    // The confirmation is shown after both an add and an update.
                    infoMessage("Message33");
                }
            }
            catch (Exception ex)
            {
                // Any exception only goes to debug output, and no confirmation is shown.
                Debug.WriteLine(ex.Message);
            }
        }
        #endregion

        #region btnShare_Clicked
        private void btnShare_Clicked(object sender, EventArgs e)
        {
        }
        #endregion

        #endregion
    }
}
