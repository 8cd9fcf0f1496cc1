/*
 * A popup page that holds image bytes passed in by the caller, meant to show the image full
 * screen. While it is on screen it hides the status bar and turns off gestures on the main
 * application page. On disappearing it shows the status bar again and puts the earlier gesture
 * setting back. Tapping the close control pops the popup with animation.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;

namespace BeldaLor.Helpers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullPageImage : PopupPage
    {
        private byte[] _imageData;
        /// <summary>
        /// Saved in OnAppearing so OnDisappearing restores the earlier gesture state rather than
        /// forcing gestures on.
        /// </summary>
        private bool _oldGesture;
        public FullPageImage(byte[] pImgData)
        {
            InitializeComponent();

            //---------
            imageData = pImgData;
        }

        public byte[] imageData
        {
            set
            {
                _imageData = value;
                // Raises the change notice so anything bound to imageData picks up the new bytes.
                OnPropertyChanged(nameof(imageData));
            }
            get { return _imageData; }
        }

        //------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.statusBarService.hideStatusBar();

            //--
            _oldGesture = App.mainApplicationPage.IsGestureEnabled;
            App.mainApplicationPage.IsGestureEnabled = false;
        }

        protected override void OnDisappearing()
        {
            App.statusBarService.showStatusBar();

            App.mainApplicationPage.IsGestureEnabled = _oldGesture;

            base.OnDisappearing();
        }
        private void btnClosePopup_Tapped(object pSender, EventArgs pE)
        {
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
