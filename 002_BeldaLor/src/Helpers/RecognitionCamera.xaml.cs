/*
 * Shows a popup camera for recognition and hands its outcome to the owner passed in. On success
 * the recognized photo goes to the owner's DoPunch; on failure the message is shown as a toast.
 * Either way the popup then closes, and the status bar stays hidden while the popup is visible.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using BeldaLor.CustomUIComponents.Camera;

namespace BeldaLor.Helpers
{
    public partial class RecognitionCamera : PopupPage
    {
        readonly IRecognitionCamera Owner;
        public RecognitionCamera(IRecognitionCamera pOwner)
        {
            InitializeComponent();           
            Owner = pOwner;
            // Each recognition response triggers the handler below.
            CameraRecog.OnResponseRecognition += CameraRecog_OnResponseRecognition;
        }

        private async void CameraRecog_OnResponseRecognition(RecogCameraModel Obj)
        {
            if(Obj.RecognitionOk)
            Owner.DoPunch(Obj.RecognitionPhoto, "");
            else
                ScreenUtils.showErrorlineToast(Obj.RecognitionMsg);

            // The popup closes after both success and failure, so one response ends the session.
            await ClosePopup();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.statusBarService.hideStatusBar();
        }

        protected override void OnDisappearing()
        {
            App.statusBarService.showStatusBar();
            base.OnDisappearing();
        }

        public async Task<bool> ClosePopup()
        {
            // Pops whichever popup is topmost, with animation; the result is always true.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            return true;
        }

        async void CancelTapped(object pSender, EventArgs pE)
        {
            await ClosePopup();
        }
    }    
}
