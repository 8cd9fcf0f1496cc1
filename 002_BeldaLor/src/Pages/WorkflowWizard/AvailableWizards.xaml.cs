/*
 * Shows the work area's available workflow wizards in a list page. The constructor builds the view
 * model and binds it, tapping an item opens a wizard page for that item, and finalizing disposes
 * the view model.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using Syncfusion.ListView.XForms;

using PelneRix;
using PelneRix.RemoteComponents.WorkArea;

using BeldaLor.Pages;

namespace BeldaLor.Pages.WorkflowWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableWizards : ContentPageBase
    {
        public AvailableWizardsViewModel viewModel { get; }

        #region constructor
        public AvailableWizards(WorkArea pWorkArea) : base(pWorkArea.serverContext)
        {
            // The view model becomes the binding context before InitializeComponent, so the XAML
            // bindings have a source when they load.
            BindingContext = viewModel = new AvailableWizardsViewModel(App.client, pWorkArea);
            InitializeComponent();
        }
        #endregion

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            viewModel.Dispose();
        }

        protected override bool internalInitialize()
        {
            return true;
        }

        private void lstAvailableWizardsItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            // The tapped item is passed to the new wizard page along with the view model's server
            // context.
            App.pushPage(new WFWizard(pE.ItemData as ObjectAllowed, viewModel.serverContext), null);
        }
    }
}
