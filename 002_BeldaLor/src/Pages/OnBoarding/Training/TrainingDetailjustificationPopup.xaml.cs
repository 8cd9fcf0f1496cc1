/*
 * Shows a popup bound to a Training object and passes its close and sign-up button clicks on to
 * subscribers through two events; the title label is exposed to callers.
 */
using PelneRix.RemoteComponents.OnBoarding.Training;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding.Training
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingDetailjustificationPopup : ContentView
    {
        public event HandleEventButtonClickedWithParam signUpEvent;
        public event HandleEventButtonClicked closePopUpEvent;

        public TrainingDetailjustificationPopup(PelneRix.RemoteComponents.OnBoarding.Training.Training pTraining)
        {
            // Set before InitializeComponent so the XAML bindings resolve against the training as
            // soon as they are created.
            BindingContext = pTraining;
            InitializeComponent();
        }

        private void ClosePopupJustification_Clicked(object pSender, System.EventArgs pE)
        {
            closePopUpEvent?.Invoke();
        }

        private void SignUp_Clicked(object pSender, System.EventArgs pE)
        {
            // Sends the clicked Button, or null if the sender is not a Button; with no subscribers
            // nothing happens.
            signUpEvent?.Invoke(pSender as Button);
        }

        public VisualElement getTitleElement()
        {
            // Returns the XAML-declared title label itself, not a copy.
            return lblTitulo;
        }
    }
}
