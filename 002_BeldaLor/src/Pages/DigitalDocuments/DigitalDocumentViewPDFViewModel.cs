/*
 * Loads a digital document through a DigitalDocumentModel for viewing only, with no signing step.
 * initialize runs the model's initialize and then its data fetch, and it pops the page with an
 * error message when either step fails. finalize releases the model and then runs the base
 * finalize.
 */
using PelneRix.RemoteComponents.DigitalDocument;
using BeldaLor.Helpers;
using System;
using System.Threading.Tasks;

namespace BeldaLor.Pages.DigitalDocuments
{
    public class DigitalDocumentViewPDFViewModel : BaseViewModel
    {
        public DigitalDocumentModel digitalDocumentInfo { get; private set; }
        public DigitalDocumentSignatureModel signature = new DigitalDocumentSignatureModel();
        public DigitalDocumentViewPDFViewModel(PelneRix.Client.IRPCClientService pClient, string pContext, int pEmployeeId, string pEmployeeName, int pDocumentId)
            : base()
        {
            digitalDocumentInfo = new DigitalDocumentModel(pClient, pContext, pEmployeeId, pEmployeeName, pDocumentId);
        }

        public override async Task<bool> initialize()
        {
            isBusy = true;
            try
            {
                var result = await digitalDocumentInfo.initialize();
                bool res = result.Item1;
                string message = result.Item2;
                // The fetch is skipped when initialize fails, so its result and message stay in
                // place for the check below.
                if (res)
                    result = await digitalDocumentInfo.getDigitalDocumentData();
                res = result.Item1;
                message = result.Item2;
                if (!res)
                {
                    // The page is popped before the error is shown, so the user returns to the
                    // previous screen.
                    await App.getNavigationPage().PopAsync();
                    ScreenUtils.showException(message);
                    return false;
                }
                initialized = true;
            }
            finally
            {
                // Clears the busy flag even on early return or exception.
                isBusy = false;
            }
            return initialized;
        }
        public override async Task finalize()
        {
            await digitalDocumentInfo.finalize();
            // The model is released and a "model" change is raised so bindings refresh.
            digitalDocumentInfo = null;
            notifyPropertyChanged("model");
            await base.finalize();
        }
    }
}
