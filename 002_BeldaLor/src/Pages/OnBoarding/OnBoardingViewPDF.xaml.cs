/*
 * A page that shows an onboarding PDF from a stream. When the viewer raises its save event, the
 * page writes the edited document under an "Onboarding" folder name through the platform save
 * service. It then opens the saved file if a path came back.
 */
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingViewPDF : ContentPageBase
    {

        public Stream documentStream { get; set; }
        public string fileName { get; set; }

        public OnBoardingViewPDF(String pSeverContext) : base(pSeverContext)
        {
            InitializeComponent();
        }

        #region implementacion ContentPageBase
        protected override void internalFinalize(List<Task> pEndTasks)
        {

        }

        protected override bool internalInitialize()
        {
            // documentStream has to be assigned before this runs, because the viewer is only
            // handed the stream here.
            pdfViewerControl.InputFileStream = documentStream;
            return true;
        }

        #endregion
        /// <summary>
        /// fileName is used both as the saved file's name and as the name shown when it is
        /// reopened.
        /// </summary>
        private async void saveDocument_Tapped(object pSender, DocumentSaveInitiatedEventArgs pArgs)
        {
            var filePath = await DependencyService.Get<PlatformServices.ISaveFileService>().save("Onboarding", fileName, "application/pdf", pArgs.SaveStream);
            // A null or empty path means nothing was saved, so the viewer step is skipped.
            if (!string.IsNullOrEmpty(filePath))
            {
                await DependencyService.Get<PlatformServices.ISaveFileService>().view(filePath, "", fileName);
            }
        }
    }
}
