/*
 * Shows a popup with a title and a message title, and raises exitAction when its exit button is
 * clicked so the host can close it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BeldaLor.Pages.QuestionsWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEndMessage : ContentView
    {
        public event HandleEventQuestionary exitAction;
        public PopupEndMessage(string pTitle, string pMessageTitle)
        {
            // Must run first, because it creates lblTitle and lblTitleMessage.
            InitializeComponent();
            lblTitle.Text = pTitle;
            lblTitleMessage.Text = pMessageTitle;
        }


        /*************************************
         * EVENTS
         * *************************************/
        private void BtnExit_Clicked(object pSender, System.EventArgs pE)
        {
            // With no subscriber, a click does nothing.
            exitAction?.Invoke();
        }

        /// <summary>
        /// Get TitleElement for speech
        /// </summary>
        /// <returns>TitleElement</returns>
        public VisualElement getTitleElement()
        {
            return lblTitle;
        }
    }
}
