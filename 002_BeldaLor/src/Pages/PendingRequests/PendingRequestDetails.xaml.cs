/*
 * Shows one pending workflow request through the XAML-defined `inspector` control. The constructor
 * builds a `WorkflowInspectorRemote` from `App.client` and the given server context, owner grid
 * and workflow ids, then hands it to the inspector along with the caption and the owner's refresh
 * callback. The inspector's show/hide activity event is relayed to the page's full-page indicator.
 * Initialization and finalization are both delegated to the inspector.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.PendingRequests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingRequestDetails : ContentPageBase
    {
        /// <summary>
        /// Passes the inspector's bool straight through, so the inspector decides when the
        /// page-wide indicator shows or hides.
        /// </summary>
        void Details_OnShowOrHideFullPageActivityIndicator(object sender, bool e)
        {
            showOrHideFullPageActivityIndicator(e);
        }

        public PendingRequestDetails(string pServerContext,
                                     PelneRix.RemoteComponents.Workflow.IWorkflowGridService pOwnerGrid,
                                     int pWorkflowEntryId,
                                     int pWorkflowFormId,
                                     string pCaption,
                                     Func<Task<bool>> pOwnerRefreshCallback,
                                     int pWorkflowParentId = 0) : base(pServerContext)
        {
            // Must run first, because it creates the `inspector` element that every later line
            // uses.
            InitializeComponent();
            this.inspector.WorkflowFormCaption = pCaption;
            // When the caller omits `pWorkflowParentId`, 0 is passed on.
            this.inspector.WorkflowInspector = new PelneRix.RemoteComponents.Workflow.WorkflowInspectorRemote(App.client,
                                                                                                                     pServerContext,
                                                                                                                     pOwnerGrid,
                                                                                                                     pWorkflowEntryId,
                                                                                                                     pWorkflowFormId,
                                                                                                                     pWorkflowParentId);
            this.inspector.OwnerRefreshCallback = pOwnerRefreshCallback;
            this.inspector.OnShowOrHideFullPageActivityIndicator += Details_OnShowOrHideFullPageActivityIndicator;
        }

        protected override bool internalInitialize()
        {
            // Cleared before delegating to the inspector, so the base does not treat the indicator
            // as free to hide once initialization ends.
            this.canHideActivityIndicatorAfterInitialize = false;

            // The page's initialization result is exactly the inspector's.
            return this.inspector.initialize();
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            // The finalize task is only added here, not awaited, so the caller can wait on all
            // collected end tasks together.
            pEndTasks.Add(this.inspector.finalize());
        }

    }
}
