/*
 * Xamarin.Forms view that announces each assigned recognition result through an event.
 */
using System;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Camera
{
    public class RecogCameraPreview : Xamarin.Forms.View
    {
        public event Action<RecogCameraModel> OnResponseRecognition;

        private RecogCameraModel _ResponseRecognition;

        public RecogCameraModel ResponseRecognition
        {
            get => _ResponseRecognition;
            // Fires on every set, even for null or repeated values.
            set {
                _ResponseRecognition = value;
                // Runs after storing, so handlers reading ResponseRecognition see the new value.
                OnResponseRecognition?.Invoke(value);
            }
        }

        public RecogCameraPreview() { }
    }
}
