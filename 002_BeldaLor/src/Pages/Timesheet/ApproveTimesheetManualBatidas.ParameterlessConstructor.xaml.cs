/*
 * Page code-behind that builds its compiled XAML and, once the page appears, keeps its binding
 * context as the manual-punch approval view model.
 */
using BeldaLor.ViewModels.Timesheet;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveTimesheetManualBatidas : ContentPageBase
    {
        #region Attributes

        /// <summary>
        /// Null until onAppearingPage runs.
        /// </summary>
        ApproveTimesheetManualBatidasVM _viewModel;
        #endregion

        public ApproveTimesheetManualBatidas()
        {
            InitializeComponent();
        }

        protected override void onAppearingPage()
        {
            // A null context stays null; any other type throws InvalidCastException.
            _viewModel = (ApproveTimesheetManualBatidasVM)this.BindingContext;
        }

    }
}
