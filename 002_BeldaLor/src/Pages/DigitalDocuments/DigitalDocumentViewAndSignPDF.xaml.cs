/*
 * Shows a PDF document in a Syncfusion viewer and lets the user start signing it. The constructor
 * builds the view model for the given document id, hooks the caller's after-sign handler to it and
 * sets up the viewer. internalInitialize then starts the view model's asynchronous load, and
 * initData hides the full-page activity indicator when that load ends. initViewAndSignPDF checks
 * location access and, if a real position is read, records it on the document info. The sign
 * button opens a signature capture page that shares the view model's signature model, and
 * internalFinalize unhooks the handler and queues the view model's finalize task.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;
using BeldaLor.Pages.DigitalSignature;

namespace BeldaLor.Pages.DigitalDocuments {
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class DigitalDocumentViewAndSignPDF : ContentPageBase {
        private DigitalDocumentViewAndSignPDFViewModel viewModel {
            get;
            set;
        }

        private int _documentId = 0;
        /// <summary>
        /// These three flags are only passed on to DigitalSignatureGetImageTabbedPage when the sign
        /// button is clicked.
        /// </summary>
        private bool HidenButtonImage;
        private bool HidenButtonText;
        private bool HidenButtonApp;

        public event DigitalDocumentViewAndSignPDFViewModel.AfterSign onAfterSign;

        public DigitalDocumentViewAndSignPDF( int pDocumentId, DigitalDocumentViewAndSignPDFViewModel.AfterSign pOnAfterSign, bool pHideButtonImage = false, 
                                              bool pHidenButonText = false, bool pHidenButonApp = false) : base("")  {
            _documentId = pDocumentId;
            this.onAfterSign = pOnAfterSign;
            this.HidenButtonImage = pHideButtonImage;
            this.HidenButtonText = pHidenButonText;
            this.HidenButtonApp = pHidenButonApp;

            // initData hides the full-page indicator itself once loading finishes, so this flag is
            // cleared here and again in internalInitialize.
            canHideActivityIndicatorAfterInitialize = false;

            viewModel = new DigitalDocumentViewAndSignPDFViewModel( App.client, "", App.client.employeeId, App.client.userFullName, _documentId );
            // The same delegate is removed in internalFinalize, so the caller stops getting sign
            // events after the page is finalized.
            viewModel.onAfterSign += onAfterSign;

            BindingContext = viewModel;

            InitializeComponent();

            // These viewer settings come after InitializeComponent because pdfContent is only
            // created by it.
            pdfContent.IsToolbarVisible = false;
            pdfContent.AnnotationMode = Syncfusion.SfPdfViewer.XForms.AnnotationMode.None;
            // Handwritten signatures are kept as annotations when the document is saved rather
            // than merged into the page content.
            pdfContent.AnnotationSettings.HandwrittenSignature.FlattenSignatureOnSave = false;
            pdfContent.ViewMode = Syncfusion.SfPdfViewer.XForms.ViewMode.Vertical;

        }

        protected override bool internalInitialize() {
            canHideActivityIndicatorAfterInitialize = false;
            try {
                // initData is async void, so this returns true as soon as loading starts, and the
                // catch only sees exceptions raised before its first await.
                initData();
            } catch ( Exception ex ) {
                ScreenUtils.showException( ex );
                return false;
            }
            return true;
        }


        public async System.Threading.Tasks.Task initViewAndSignPDF()
        {
            bool hasAccess = await App.VerifyAccessLocation();

            // Without access, a message is shown and hasLocation and userLocation are left as they
            // were.
            if (hasAccess)
            {
                Location userLocation = await getUserLocation();
                if (userLocation != null)
                {
                    viewModel.digitalDocumentInfo.hasLocation = true;
                    // Stored as a (longitude, latitude) tuple, keeping only the two coordinates
                    // from the Location.
                    viewModel.digitalDocumentInfo.userLocation = (userLocation.Longitude, userLocation.Latitude);
                }

            }
            else
            {
                ScreenUtils.showException(getDisplayString("ToSignDocumentMustAllowLocation"));
            }
        }

        protected override void internalFinalize( List<System.Threading.Tasks.Task> pEndTasks ) {
            viewModel.onAfterSign -= onAfterSign;
            pEndTasks.Add( viewModel.finalize() );
        }

        private async void initData() {
            try {
                // An unsuccessful initialize just ends the method; the finally block hides the
                // indicator in every case.
                if ( !( await this.viewModel.initialize() ) ) {
                    return;
                }

            } finally {
                showOrHideFullPageActivityIndicator( false );
            }
        }

        void btnDoSign_Clicked( object pSender, EventArgs pE ) {
            // acionar a assinatura

            App.pushPage(
                new DigitalSignatureGetImageTabbedPage( 
                    this.viewModel.digitalSignatureViewModel,
                    HidenButtonImage, HidenButtonText, HidenButtonApp ), null );
        }

        private async System.Threading.Tasks.Task<Location> getUserLocation()
        {
            Location location = null; 
            try
            {
                // Medium accuracy is requested for a single position reading.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                location = await Geolocation.GetLocationAsync(request);
                if (location != null && location.IsFromMockProvider)
                {
                    // A mocked position is dropped, and the thrown exception is handled by the
                    // general catch below, which shows its message.
                    location = null;
                    throw new Exception(getDisplayString("MockLocationNotAllowed"));
                }
            }
            // Catch if that type of location is not supported on the device
            catch (FeatureNotSupportedException)
            {
                ScreenUtils.showException(getDisplayString("ToSignDocumentMustAllowLocation"));
            }

            // Catch if location is not on on the device
            catch (FeatureNotEnabledException)
            {
                ScreenUtils.showException(getDisplayString("ToSignDocumentMustBeLocationEnabled"));
            }

            // Catch if the app doesn't have the correct permissions
            catch (PermissionException)
            {
                ScreenUtils.showException(getDisplayString("ToSignDocumentMustAllowLocation"));
            }

            // Catch any other exceptions that might have occurred
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }

            // This is null whenever no real position was obtained, which initViewAndSignPDF checks
            // before storing anything.
            return location;
        }
    }
}
