/*
 * Shows one training's details in a view bound to a new view model, and raises each button click
 * as an event for the hosting code to handle.
 */
using PelneRix;
using PelneRix.RemoteComponents.OnBoarding.Training;
using BeldaLor.Helpers;
using BeldaLor.Services;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding.Training
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingDetailPopup : ContentView
    {
        private TrainingDetailsViewModel _viewModel;
        public TrainingDetailPopup(PelneRix.RemoteComponents.OnBoarding.Training.Training pTraining)
        {
            // The training is set and the binding context assigned before InitializeComponent, so
            // the XAML elements inherit a context that already holds it.
            _viewModel = new TrainingDetailsViewModel();
            _viewModel.training = pTraining;
            this.BindingContext = _viewModel;
            InitializeComponent();
        }

        private void ClosePopUp_Clicked(object pSender, EventArgs pE)
        {
            // Closing is left to subscribers; with none attached, the click does nothing.
            closePopUpEvent?.Invoke();
        }

        public event HandleEventButtonClicked cancelParticipationEvent;
        public event HandleEventButtonClicked markPresenceEvent;

        public event HandleEventButtonClicked closePopUpEvent;
        public event HandleEventButtonClickedWithParam signUpEvent;

        private void MarkPresence_clicked(object pSender, EventArgs pE)
        {
            markPresenceEvent?.Invoke();
        }
        private void CancelParticipation_Clicked(object pSender, EventArgs pE)
        {
            cancelParticipationEvent?.Invoke();
        }
        private void Signup_Clicked(object pSender, EventArgs pE)
        {
            // Only sign-up passes the sender, cast to Button; a sender of another type arrives as
            // null.
            signUpEvent?.Invoke(pSender as Button);
        }

        /// <summary>
        /// Gives callers direct access to the title label.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }

    }
}
