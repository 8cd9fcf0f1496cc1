/*
 * Displays a question's help text in a popup view and raises exitAction when its close button is
 * clicked, leaving removal of the popup to the subscriber.
 */
namespace BeldaLor.Pages.QuestionsWizard {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PopupHelp : global::Xamarin.Forms.ContentView {
        
        public event HandleEventQuestionary exitAction;

        public PopupHelp(PelneRix.RemoteComponents.QuestionsWizard.Model.Question pQuestion) {
            // InitializeComponent must run first because it creates LblContent, which the next
            // line uses.
            this.InitializeComponent();
            LblContent.Text = pQuestion.help;
        }

        void BtnFechar_Clicked(object sender, System.EventArgs e) {
            // With no subscriber, the null-conditional makes the click do nothing.
            exitAction?.Invoke();
        }

        /// <summary>
        /// Gives callers the title label itself.
        /// </summary>
        public VisualElement getTitleElement() {
            return lblTitulo;
        }
    }
}
