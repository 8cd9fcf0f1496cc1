// Stand-in for Xamarin.Essentials Launcher, Browser, PhoneDialer and TextToSpeech: this machine
// has no browser, dialer or speaker for the app, so each prints to the console what it would do.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Always true here, where Essentials asks the platform whether any app can open the URI.
        /// </summary>
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public static Task OpenAsync(Uri uri) => TryOpenAsync(uri);

        /// <summary>
        /// Any URI counts as opened, where Essentials returns false when no app can open it.
        /// </summary>
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Console.WriteLine($"[Launcher] would open {uri}");
            return Task.FromResult(true);
        }
    }

    public enum BrowserLaunchMode { SystemPreferred }
    public enum BrowserTitleMode { Show }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color? PreferredToolbarColor { get; set; }
        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });

        public static Task OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(new Uri(uri), options);

        public static Task OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Console.WriteLine($"[Browser] would open {uri} ({options.LaunchMode})");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine($"[PhoneDialer] would dial {number}");
    }

    public class SpeechOptions
    {
        public float? Volume { get; set; }
        public float? Pitch { get; set; }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, SpeechOptions options)
        {
            Console.WriteLine($"[TextToSpeech] would say \"{text}\"");
            return Task.CompletedTask;
        }
    }
}
