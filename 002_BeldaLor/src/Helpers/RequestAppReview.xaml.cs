/*
 * Shows a popup asking the user to review the app and reports their choice through a task
 * completion source that callers await via tsc.Task. Each button completes it with its own option,
 * and closing the popup without a choice completes it as "ask later".
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.Utils;
using Syncfusion.XForms.Buttons;
using BeldaLor.Pages.PopUp;

namespace BeldaLor.Helpers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestAppReview: ContentView
    {
        public TaskCompletionSource<RequestAppReviewOption> tsc { get; }
        private Popup _popup;

        public RequestAppReview(Popup pPopup)
        {
            tsc = new TaskCompletionSource<RequestAppReviewOption>();
            _popup = pPopup;
            _popup.onPopupClose += (object sender, EventArgs args) =>
            {
                // Skips the close handling when a button already supplied the answer, since a
                // second SetResult on a completed task would throw.
                if(tsc.Task.Status != TaskStatus.RanToCompletion)    
                {
                    tsc.SetResult(RequestAppReviewOption.roAskLater);                    
                }          
            };
            InitializeComponent();
        }

        private void reviewClicked(object pSender, EventArgs pE)
        {
            // TrySetResult keeps only the first answer, so later clicks or a close after this
            // leave the result unchanged.
            tsc.TrySetResult(RequestAppReviewOption.roReview);
        }

        private void askLaterClicked(object pSender, EventArgs pE)
        {
            tsc.TrySetResult(RequestAppReviewOption.roAskLater);
        }

        private void dontAskClicked(object pSender, EventArgs pE)
        {
            tsc.TrySetResult(RequestAppReviewOption.roDontAsk);
        }

        private string getStoreName()
        { 
            return Device.RuntimePlatform == Device.Android ? "Play Store" : "App Store";
        }

        /// <summary>
        /// Inserts the platform's store name into the translated text, "Play Store" on Android and
        /// "App Store" on any other platform.
        /// </summary>
        public String textLine2 => Translation.getValueFromResource("ReviewAppLine2", getStoreName());

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
