/*
 * Holds a signature model for one employee and lets the page store that signature as text or as an
 * image, or delete it. Both save paths first set the content type on the model and then call save,
 * which hands the actual storing to whoever subscribed to onSave. The initialize method loads the
 * model and then the stored signature once, showing any failure message on screen.
 */
using PelneRix.Client;
using PelneRix.RemoteComponents.DigitalSignature;
using BeldaLor.Helpers;
using System;
using System.Threading.Tasks;

namespace BeldaLor.Pages.DigitalSignature
{
    public class DigitalSignatureStoreImageViewModel : BaseViewModel
    {
        public DigitalSignatureModel digitalSignatureInfo { get; private set; }

        public delegate Task<bool> OnSave();
        /// <summary>
        /// If several handlers subscribe, invoking the event runs them all but save returns only
        /// the last handler's task result.
        /// </summary>
        public event OnSave onSave;

        public DigitalSignatureStoreImageViewModel(IRPCClientService pClient,
                                                   string pContext,
                                                   int pEmployeeId,
                                                   string pEmployeeName)
        {
            this.digitalSignatureInfo = new DigitalSignatureModel(pClient,
                                                                  pContext,
                                                                  pEmployeeId,
                                                                  pEmployeeName);
        }
        public async Task<bool> saveTextSignature()
        {
            this.digitalSignatureInfo.contentType = SignatureContentType.sctText;
            return await this.save();
        }
        public async Task<bool> saveImageSignature(System.IO.Stream pImageStream)
        {
            this.digitalSignatureInfo.contentType = SignatureContentType.sctImage;
            // The caller must pass a MemoryStream; any other stream type makes this cast throw
            // InvalidCastException.
            this.digitalSignatureInfo.streamImageSignature = (System.IO.MemoryStream)pImageStream;
            return await this.save();
        }
        public async Task<bool> save()
        {
            // With no subscriber, saving throws instead of returning false.
            if (this.onSave != null)
            {
                return await this.onSave();
            }
            else
            {
                throw new NotImplementedException("Save method not implemented");
            }
        }
        public async Task<bool> deleteStoredSignature()
        {
            // The model reports failure through the returned flag and message rather than by
            // throwing.
            var (isSuccessOperation, exceptionMessage) = await this.digitalSignatureInfo.deleteStoredSignature();
            if (isSuccessOperation == false)
            {
                ScreenUtils.showException(exceptionMessage);
                return false;
            }
            return true;
        }
        public override async Task<bool> initialize()
        {
            this.isBusy = true;
            try
            {
                // Repeat calls after a successful load skip the remote calls and just return true.
                if (this.initialized == false)
                {
                    var (isSuccessOperation, exceptionMessage) = await this.digitalSignatureInfo.initialize();
                    if (isSuccessOperation == true)
                    {
                        (isSuccessOperation, exceptionMessage) = await this.digitalSignatureInfo.getStoredSignature();
                    }
                    if (isSuccessOperation == false)
                    {
                        ScreenUtils.showException(exceptionMessage);
                        return false;
                    }
                    this.initialized = true;
                }
            }
            finally
            {
                // Runs on every exit, including the early false return.
                this.isBusy = false;
            }
            return this.initialized;
        }
    }
}
