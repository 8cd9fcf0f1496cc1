/*
 * Shows the message board settings bound to a new view model, closes its owning popup when tapped,
 * and hands that popup its title label.
 */
using BeldaLor.Pages.PopUp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MessageBoardSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBoardSettingsView : ContentView
    {
        private readonly Popup _owner;
        private MessageBoardSettingsViewModel _viewModel;
        public MessageBoardSettingsView(Popup pOwner)
        {
            _owner = pOwner;
            _viewModel = new MessageBoardSettingsViewModel();
            // Set before InitializeComponent, so the elements built from XAML inherit this binding
            // context.
            BindingContext = _viewModel;
            InitializeComponent();
        }

        private void Close_Tapped(object pSender, EventArgs pE)
        {
            // Closes the popup passed in the constructor, not this view alone.
            _owner.closePopup();
        }

        public VisualElement getTitleElement()
        {
            return lblTitle;
        }
    }
}
