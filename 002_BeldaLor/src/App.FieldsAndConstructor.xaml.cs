/*
 * Holds the App's static shared state (location permission flag, status bar height, culture,
 * platform app IDs, service references and user position), and the constructor loads the XAML
 * before calling start.
 */
using PelneRix.Client;
using PelneRix.RemoteComponents.Process;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using Xamarin.Essentials;
using System.Net.Http;
using BeldaLor.PlatformServices;
using BeldaLor.Pages.MainAppPage;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using XamarinUtils;
using System.Net.Http.Headers;
using BeldaLor.A11YTools;

[assembly: XamlCompilation (XamlCompilationOptions.Compile)]
namespace BeldaLor
{
	public partial class App : Application
	{
		/// <summary>
		/// Static, so one value is shared by the whole app and starts false until something sets
		/// it.
		/// </summary>
		public static bool OpenGPSPermission { get; set; } = false;

		private static MainPage _masterDetailPage = null;
		public static int statusBarHeight = 0;

		private static CultureInfo _currentCultureInfo = null;
		public static String APP_ID_IOS = "YOUR_IOS_APP_ID";
		public static String APP_ID_ANDROID = "YOUR_ANDROID_APP_ID";

		private static IRPCClientService _apClient = null;
		private static IProcessMonitorService _processMonitor = null;
		private static IAnalyticsService _analitycs = null;
		private static IA11yService _a11YService = null;
		/// <summary>
		/// Starts null, so code reading it must handle a missing position.
		/// </summary>
		public static Xamarin.Essentials.Location UserPosition = null;

		public App()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so XAML-defined content already exists when start
			// begins.
			start();
		}
  	}
}
