/*
 * Collects a user name and password inside a popup: clicking OK hands both entered texts to the
 * caller's callback, while tapping the close control asks the popup to close.
 */
using BeldaLor.Pages.PopUp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockByUserPassword : ContentView
    {
        private readonly Popup Me;

        private readonly Action<string, string> Callback;

        public LockByUserPassword(Popup pMe, Action<string, string> pCallback)
        {
            InitializeComponent();

            Me = pMe;

            Callback = pCallback;
        }

        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            Me.closePopup();
        }

        private void ButtonOk_Clicked(object sender, EventArgs e)
        {
            // Passing the popup closes nothing here, so closing after OK is up to the callback.
            Callback.Invoke(txtUser.Text, txtPassword.Text);
        }

        /// <summary>
        /// Exposes the title label for the caller.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
