/*
 * Android entry activity for the Forms app. On creation it routes three global exception sources
 * to ScreenUtils.showException, sets the tab and toolbar layouts, initializes renderers and
 * plugins, then builds App and loads it. Permission results go to the permissions plugin before
 * the base handler. The back button goes through the popup plugin first, so an open popup can
 * consume it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using PelneRix.enuns;
using PelneRix.feedback;
using PelneRix.handlers;
using PelneRix.models;
using CustomRendererExample.Droid;
using FFImageLoading.Forms.Platform;
using BeldaLor.Droid.PlatformServices;
using BeldaLor.Helpers;
using BeldaLor.Interfaces;
using LabelHtml.Forms.Plugin.Droid;
using ImageCircle.Forms.Plugin.Droid;
using Plugin.Fingerprint;
using Plugin.Permissions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Exception = System.Exception;
namespace BeldaLor.Droid {
    /// <summary>
    /// Locked to portrait; screen size and orientation changes are handled in place rather than by
    /// recreating the activity, and the intent filter lets http/https links on the listed hosts
    /// open it.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_tallario", RoundIcon = "@mipmap/ic_tallario_round", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, Exported = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataSchemes = new[] { "http", "https" }, DataHosts = new[] { "*.tallario.com.br", "tallario.com.br" })]
    public class MainActivity : FormsAppCompatActivity {
        protected override void OnCreate(Bundle pSavedInstanceState) {
            // Handlers are attached before base.OnCreate, so failures during the rest of start-up
            // are reported as well.
            AppDomain.CurrentDomain.UnhandledException += this.onUnhandledException;
            TaskScheduler.UnobservedTaskException += this.onUnobservedTaskException;
            AndroidEnvironment.UnhandledExceptionRaiser += this.onAndroidEnvironmentUnhandledExceptionRaiser;
            // These must be set before base.OnCreate, which inflates the tab bar and toolbar from
            // them.
            TabLayoutResource = Resource.Layout.TabbarComCorMaisClara;
            ToolbarResource = Resource.Layout.ToolbarComCorMaisClar;
            base.OnCreate(pSavedInstanceState);
            HtmlLabelRenderer.Initialize();
            ImageCircleRenderer.Init();
            CachedImageRenderer.Init(enableFastRenderer: true);
            Xamarin.Forms.Forms.Init(this, pSavedInstanceState);
            Xamarin.FormsGoogleMaps.Init(this, pSavedInstanceState);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, pSavedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            LeoJHarris.FormsPlugin.Droid.EnhancedEntryRenderer.Init(this);
            Xamarin.Essentials.Platform.Init(this, pSavedInstanceState);
            StatusBarDroid.activity = this;
            CrossFingerprint.SetCurrentActivityResolver(() => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
            Android.Webkit.CookieManager.Instance.AcceptCookie();
            var app = new App();
            OneSignalSDK.Xamarin.OneSignal.Default.Initialize("YOUR_ONESIGNAL_APP_ID");
            OneSignalSDK.Xamarin.OneSignal.Default.PromptForPushNotificationsWithUserResponse();
            LoadApplication(app);
            // Runs after LoadApplication, so the status bar colour is applied once the app is
            // loaded.
            App.statusBarService.updateStatusBarColor();
        }
        private void onUnhandledException(Object pSender, UnhandledExceptionEventArgs pE) {
            // Only non-terminating exceptions are shown; when the object is not an Exception, its
            // ToString text is used instead of Message.
            if (pE.IsTerminating == false) {
               ScreenUtils.showException((pE.ExceptionObject as Exception)?.Message ?? pE.ExceptionObject.ToString());
            }
        }
        private void onUnobservedTaskException(Object pSender, UnobservedTaskExceptionEventArgs pE) {
            // Marking the exception observed stops the runtime's unobserved-task escalation before
            // the error is displayed.
            pE.SetObserved();
            ScreenUtils.showException(pE.Exception);
        }
        private void onAndroidEnvironmentUnhandledExceptionRaiser(Object pSender, RaiseThrowableEventArgs pE) {
            // Setting Handled to true keeps the Android runtime from crashing the process on this
            // throwable.
            pE.Handled = true;
            ScreenUtils.showException(pE.Exception);
        }
        public override void OnRequestPermissionsResult(Int32 pRequestCode, String[] pPermissions, [GeneratedEnum] Permission[] pGrantResults) {
            PermissionsImplementation.Current.OnRequestPermissionsResult(pRequestCode, pPermissions, pGrantResults);
            base.OnRequestPermissionsResult(pRequestCode, pPermissions, pGrantResults);
        }
        public override void OnBackPressed() {
            // The popup plugin decides whether an open popup takes the press, with
            // base.OnBackPressed passed as the fallback.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
