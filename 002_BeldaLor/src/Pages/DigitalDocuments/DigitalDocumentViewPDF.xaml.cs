/*
 * Shows a document's PDF in a Syncfusion SfPdfViewer with no toolbar and no annotation mode.
 * internalInitialize builds a DigitalDocumentViewPDFViewModel for the signed-in client, binds it,
 * and starts loading without awaiting. When loading ends, the full-page activity indicator is
 * hidden. internalFinalize hands the view model's finalize task to the caller's list.
 */
using PelneRix.Utils;
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.DigitalDocuments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalDocumentViewPDF : ContentPageBase
    {
        private int _documentId;
        private DigitalDocumentViewPDFViewModel _viewModel;
        public DigitalDocumentViewPDFViewModel viewModel { get; private set; }

        public DigitalDocumentViewPDF(int pDocumentId)
        : base("")
        {
            _documentId = pDocumentId;
            // Keeps the activity indicator visible after initialization, because data loads
            // asynchronously afterwards.
            canHideActivityIndicatorAfterInitialize = false;
            InitializeComponent();

            pdfContent.IsToolbarVisible = false;
            pdfContent.AnnotationMode = Syncfusion.SfPdfViewer.XForms.AnnotationMode.None;
            pdfContent.AnnotationSettings.HandwrittenSignature.FlattenSignatureOnSave = false;
            pdfContent.ViewMode = Syncfusion.SfPdfViewer.XForms.ViewMode.Single;
        }

        protected override bool internalInitialize()
        {
            canHideActivityIndicatorAfterInitialize = false;
            _viewModel = new DigitalDocumentViewPDFViewModel(App.client, "", App.client.employeeId, App.client.userFullName, _documentId);
            BindingContext = _viewModel;

            try
            {
                // initData is not awaited, so true is returned while loading is still under way.
                initData();
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e);
                return false;
            }
            return true;
        }
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            pEndTasks.Add(_viewModel.finalize());
        }

        private async void initData()
        {
            try
            {
                var result = await _viewModel.initialize();
                // On failure the view model has already popped the page and shown the message.
                if (!result)
                {
                    return;
                }
            }
            finally
            {
                // Hides the indicator whether initialize succeeded, failed or threw.
                showOrHideFullPageActivityIndicator(false);
            }
        }
    }
}
