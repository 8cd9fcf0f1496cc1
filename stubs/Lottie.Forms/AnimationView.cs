// Stand-in for Lottie.Forms' AnimationView: no Lottie renderer exists here, so it is an
// ActivityIndicator that runs while the animation (the Animation file, played RepeatCount times
// from Progress) would play, from the start when AutoPlay is set.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : ActivityIndicator
    {
        public string Animation { get; set; }
        public int RepeatCount { get; set; }
        public float Progress { get; set; }

        public bool AutoPlay
        {
            get => IsRunning;
            set => IsRunning = value;
        }
    }
}
