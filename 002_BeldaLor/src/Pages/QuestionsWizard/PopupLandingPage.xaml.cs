/*
 * Builds the landing view of a questionnaire popup, showing the questionnaire's presentation
 * message and, when positive, its completion time in localized minutes. The exit and open buttons
 * only raise the matching events, so the host decides what to do. The host can also fetch the
 * message label as the title element.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupLandingPage : ContentView
	{
        public event HandleEventQuestionary exitAction;
        public event HandleEventQuestionary openAction;

        public PopupLandingPage(Questionary pQuestionary)
        {
            InitializeComponent();

            lblMessage.Text = pQuestionary.apresentationPageMessage;
            // Zero or negative time leaves the completion-time label untouched.
            if (pQuestionary.timeForConclusion > 0)
            {
                var time = string.Format(LocalizationExtension.getDisplayString("AbbreviationMinutes"), pQuestionary.timeForConclusion);
                lblTimeToFinish.Text = LocalizationExtension.getDisplayString("CompletionTime") + " " + time;
                lblTimeToFinish.IsVisible = true;
            }
        }

        private void BtnExit_Clicked(object sender, System.EventArgs e)
        {
            // With no subscriber, the click does nothing.
            exitAction?.Invoke();
        }

        private void BtnOpen_Clicked(object sender, System.EventArgs e)
        {
            openAction?.Invoke();
        }

        public VisualElement getTitleElement()
        {
            return lblMessage;
        }
    }
}
