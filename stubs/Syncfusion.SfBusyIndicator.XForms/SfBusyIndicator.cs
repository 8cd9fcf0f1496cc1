// Stand-in for Syncfusion's SfBusyIndicator: an ActivityIndicator whose IsBusy is IsRunning (busy from
// the start, as the pages that build one switch it off when their content is ready).
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes { Box, DoubleCircle }

    public class SfBusyIndicator : ActivityIndicator
    {
        public SfBusyIndicator() => IsRunning = true;
        public bool IsBusy { get => IsRunning; set => IsRunning = value; }
        public AnimationTypes AnimationType { get; set; }
        public double Duration { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Color TextColor { get; set; }
        public double ViewBoxHeight { get; set; }
        public double ViewBoxWidth { get; set; }
    }
}
