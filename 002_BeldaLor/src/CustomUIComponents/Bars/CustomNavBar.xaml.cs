/*
 * A navigation content view that re-raises a back-button tap as its public event, passing the
 * original sender and arguments through.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Bars
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavBar : ContentView
    {
        public event EventHandler backButtonTapped;

        void doOnBackButtonTapped(object pSender, EventArgs pE)
        {
            // With no subscribers, the tap is ignored.
            backButtonTapped?.Invoke(pSender, pE);
        }

        public CustomNavBar ()
        {
            InitializeComponent();
        }
    }
}
