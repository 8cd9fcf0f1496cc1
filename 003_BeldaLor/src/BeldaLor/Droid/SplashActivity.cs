/*
 * Launcher activity that plays a Lottie animation and opens MainActivity when the animation
 * finishes.
 */
using Android.App;
using Com.Airbnb.Lottie;
using Android.Animation;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace BeldaLor.Droid
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack, so Back from MainActivity does not
    /// return to the splash.
    /// </summary>
    [Activity (Theme = "@style/Theme.Splash", 
               Icon = "@mipmap/ic_tallario", 
               RoundIcon = "@mipmap/ic_tallario_round", 
               MainLauncher = true, 
               NoHistory = true, 
               ScreenOrientation = ScreenOrientation.Portrait,
               Label = "@string/app_name")]
    public class SplashActivity : Activity, Android.Animation.Animator.IAnimatorListener
    {
      protected override void OnCreate(Bundle pSavedInstanceState)
      {
            base.OnCreate(pSavedInstanceState);
            SetContentView(Resource.Layout.SplashPage);
            LottieAnimationView animationView = FindViewById<LottieAnimationView>(Resource.Id.animationView);
            // The activity is its own listener, so OnAnimationEnd below starts the main screen.
            // The other three callbacks do nothing, so OnAnimationCancel opens nothing.
            animationView.AddAnimatorListener(this);
            // Merge paths in the animation file are drawn only when this is enabled.
            animationView.EnableMergePathsForKitKatAndAbove(true);
      }

        public void OnAnimationCancel(Animator pAnimation)
        {
        }

        public void OnAnimationEnd(Animator pAnimation)
        {
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }

        public void OnAnimationRepeat(Animator pAnimation)
        {
        }

        public void OnAnimationStart(Animator pAnimation)
        {
        }
    }
}
