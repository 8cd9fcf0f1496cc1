/*
 * Shows the introduction page; its enter button records that the introduction was seen and makes a
 * navigation page rooted at the server configuration page the app's main page.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Introduction
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppIntroduction : ContentPage
    {
        public AppIntroduction()
        {
            InitializeComponent();
        }

        void btnEnter_Clicked(object pSender, EventArgs pE)
        {
            var newNavPage = new NavigationPage(new Configuration.ServerConfig());
            // The cast needs this resource key to exist and hold a Color, or the click handler
            // throws before the flag is stored.
            newNavPage.BarBackgroundColor = (Color)Application.Current.Resources["ServerConfigPageBackground"];

            Preferences.Set("appIntroductionVisualized", true);
            
            App.setMainPage(newNavPage);
        }
    }
}
