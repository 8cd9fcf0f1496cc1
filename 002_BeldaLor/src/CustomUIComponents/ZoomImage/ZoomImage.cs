using System;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.ZoomImage
{
    /// <summary>
    /// An image the user zooms with two fingers, between its own size and four times it.
    /// </summary>
    public class ZoomImage : Image
    {
        private double _startScale = 1;

        public ZoomImage()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += (pSender, pE) =>
            {
                if (pE.Status == GestureStatus.Started)
                    _startScale = Scale;
                else if (pE.Status == GestureStatus.Running)
                    Scale = Math.Max(1, Math.Min(4, _startScale * pE.Scale));
            };
            GestureRecognizers.Add(pinch);
        }
    }
}
