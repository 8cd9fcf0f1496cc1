/*
 * Xamarin.Forms view shown inside a Popup to collect a device name: tapping the close control asks
 * that popup to close, while OK passes the name field's current text to the callback supplied at
 * construction.
 */
using BeldaLor.Pages.PopUp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Configuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdentifyDevice : ContentView
    {
        readonly Popup Me;
        readonly Action <string> Callback;

        public IdentifyDevice(Popup pMe, Action<string> pCallback)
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
            // This handler does not close the popup itself; only the close tap calls closePopup.
            Callback.Invoke(txtDeviceName.Text);
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }

    }
}
