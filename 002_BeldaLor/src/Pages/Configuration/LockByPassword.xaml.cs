/*
 * Password-entry content for a popup: tapping close dismisses the popup through the stored Popup,
 * while OK passes the typed text to the caller's callback and does not itself close anything.
 */
using BeldaLor.Pages.PopUp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockByPassword : ContentView
    {
        readonly Popup Me;
        readonly Action<String> Callback;
        /// <summary>
        /// Neither argument is checked here, so a null one fails only when the matching handler
        /// runs.
        /// </summary>
        public LockByPassword(Popup pMe, Action<String> pCallback)
        {
            InitializeComponent();

            Me = pMe;
            Callback = pCallback;
        }

        void ClosePopup_Tapped(object sender, EventArgs e)
        {
            Me.closePopup();
        }

        void ButtonOk_Clicked(object sender, EventArgs e)
        {
            Callback(txtPassword.Text);
        }

        /// <summary>
        /// Gives the host the title label.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
