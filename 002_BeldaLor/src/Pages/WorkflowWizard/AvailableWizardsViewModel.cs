/*
 * Collects objects from the application-wide employee work area, not the work area passed to the
 * constructor, keeping those that match fixed id, transaction and parameter values. The list is
 * filled once, during construction. Dispose drops the references and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneRix.Client;
using PelneRix.RemoteComponents.WorkArea;
using Xamarin.Forms;

namespace BeldaLor.Pages.WorkflowWizard
{
    public class AvailableWizardsViewModel : BaseViewModel, IDisposable
    {
        private WorkArea _workArea;
        private IRPCClientService _client;
        public List<ObjectAllowed> AvaliableWizards { get;private set; } = new List<ObjectAllowed>();

        private void LoadAvaliableWizardsDataSource()
        {
            foreach (var workAreaChild in App.employeeWorkArea.children.Where(child => child.objects.Count > 0))
            {
                // An object is kept only when all three conditions hold. Matches are appended in
                // child order, and the list is not cleared first.
                foreach (var obj in workAreaChild.objects.Where(obj => obj.id.Equals(633) && !obj.formWfTransactionId.Equals(37892) && obj.parameter == "208"))
                {
                    AvaliableWizards.Add(obj);
                }
            }
        }


        public AvailableWizardsViewModel(IRPCClientService pClient, WorkArea pWorkArea):base(pWorkArea.serverContext)
        {
            _client = pClient;
            _workArea = pWorkArea;
            LoadAvaliableWizardsDataSource();
        }


        #region Overriden Methods

        public void Dispose()
        {
            _workArea = null;
            _client = null;
            // Clearing before nulling also empties the list for any binding that still holds this
            // reference.
            AvaliableWizards.Clear();
            AvaliableWizards = null;
        }

        #endregion

    }
}
