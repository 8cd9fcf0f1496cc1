/*
 * Loads a digital document through a DigitalDocumentModel and lets the user sign it through a
 * DigitalSignatureGetImageViewModel built on that model's signature. initialize subscribes onSave
 * to the signature view model, then loads the model and its data, and pops the page if either step
 * fails. When the signature view model raises onSave, the document is saved, the onAfterSign
 * handler runs, and a confirmation popup appears. finalize undoes the subscription and drops both
 * models, so it belongs after initialize.
 */
using PelneRix.Client;
using PelneRix.RemoteComponents.DigitalDocument;
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.Pages.DigitalSignature;
using BeldaLor.Pages.PopUp;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BeldaLor.Pages.DigitalDocuments
{
    public class DigitalDocumentViewAndSignPDFViewModel : BaseViewModel
    {
        public DigitalSignatureGetImageViewModel digitalSignatureViewModel { get; private set; }
        public DigitalDocumentModel digitalDocumentInfo { get; private set; }    
        public DigitalDocumentSignatureModel signature = new DigitalDocumentSignatureModel();
        private System.IO.Stream _contentPDF = null;
        public System.IO.Stream contentPDF
        {
            get
            {
                return _contentPDF;
            }
            set
            {
                _contentPDF = value;
                // Raises the change notification so bindings on contentPDF receive the new stream.
                notifyPropertyChanged("contentPDF");
            }
        }
        public DigitalDocumentViewAndSignPDFViewModel(IRPCClientService pClient, string pContext, int pEmployeeId, string pEmployeeName, int pDocumentId)
            : base()
        {
            digitalDocumentInfo = new DigitalDocumentModel(pClient, pContext, pEmployeeId, pEmployeeName, pDocumentId);
            // The signature view model receives the document model's signature member rather than
            // the unrelated signature field above.
            digitalSignatureViewModel = new DigitalSignatureGetImageViewModel(digitalDocumentInfo.signature);
        }

        public override async Task<bool> initialize()
        {
            isBusy = true;
            // Subscribed before loading; finalize removes this same handler before nulling the
            // view model.
            digitalSignatureViewModel.onSave += onSave;
            try
            {
                var result = await digitalDocumentInfo.initialize();
                bool res = result.Item1;
                string message = result.Item2;
                if (res)
                    result = await digitalDocumentInfo.getDigitalDocumentData();
                res = result.Item1;
                message = result.Item2;
                if (!res)
                {
                    // The page is popped before the error appears, so the user lands on the
                    // previous screen.
                    await App.getNavigationPage().PopAsync();
                    ScreenUtils.showException(message);
                    return false;
                }
                initialized = true;
            }
            finally
            {
                // The busy flag is cleared on success, on failure and on exception alike.
                isBusy = false;
            }
            return initialized;
        }
        public override async Task finalize()
        {
            await digitalDocumentInfo.finalize();
            digitalSignatureViewModel.onSave -= onSave;
            digitalSignatureViewModel = null;
            digitalDocumentInfo = null;
            notifyPropertyChanged("model");
            await base.finalize();
        }
        private async Task<bool> onSave()
        {
            var result = await digitalDocumentInfo.save();
            bool res = result.Item1;
            string message = result.Item2;
            if (res)
            {
                // Runs only after a successful save; its tuple replaces the save result, so on
                // failure its message is the one reported.
                result = await onAfterSign?.Invoke();
                res = result.Item1;
                message = result.Item2;
                if (res)
                {
                    showConfirmationPopup();
                }
            }
            // Covers both a failed save and a failed after-sign handler.
            if (!res)
                ScreenUtils.showException(message);

            return res;
        }
        public void showConfirmationPopup()
        {
            var popup = new Popup(null);
            // The content is built through a DataTemplate when the popup asks for it, and it needs
            // the popup reference for closing.
            popup.contentTemplate = new DataTemplate(() =>
            {
                var popupContent = new DigitalDocumentConfirmationPopup(popup);
                popupContent.text = Translation.getValueFromResource("YouCanViewAllSignedDocuments");
                popupContent.title = Translation.getValueFromResource("TheDocumentHasBeenSigned");
                popupContent.headerSymbol = "\xf058";
                // Closes the popup, then pops two pages off the navigation stack.
                popupContent.closeCommand = new Command(async () =>
                {
                    popup.closePopup();
                    await App.getNavigationPage().PopAsync();
                    await App.getNavigationPage().PopAsync();
                });
                popupContent.initialize();
                return popupContent;
            });
            // Background taps cannot dismiss the popup, so leaving goes through closeCommand and
            // its navigation.
            popup.CloseWhenBackgroundIsClicked = false;
            // The popup is sized relative to the main page; on a 400-wide, 800-high page it is 380
            // by 560.
            popup.WidthRequest = Application.Current.MainPage.Width * 0.95;
            popup.HeightRequest = Application.Current.MainPage.Height * 0.7;
            popup.animationDuration = 300;
            popup.animationType = PopupAnimationType.patSlideFromBottom;
            popup.showPopup();
        }
        /// <summary>
        /// A handler reports success plus a message that is shown when it fails.
        /// </summary>
        public delegate Task<(bool result, string message)> AfterSign();
        public event AfterSign onAfterSign;
    }
}
