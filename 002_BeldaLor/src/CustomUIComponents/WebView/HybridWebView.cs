/*
 * A WebView with a bindable uri string and one replaceable string callback that invokeAction
 * passes data to. externalOpenUrl opens a URL in the system browser, coloured from the app's
 * resources.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.WebView
{
	public class HybridWebView : Xamarin.Forms.WebView
	{
		private Action<string> _action;
		public static readonly BindableProperty uriProperty = BindableProperty.Create(
			propertyName: "uri",
			returnType: typeof(string),
			declaringType: typeof(HybridWebView),
			defaultValue: default(string));

		public string uri
        {
			get { return (string)GetValue(uriProperty); }
			set { SetValue(uriProperty, value); }

        }

		/// <summary>
		/// Replaces any earlier callback, since only one is held at a time; cleanup sets it back to
		/// null.
		/// </summary>
		public void registerAction(Action<string> pCallback)
        {
			this._action = pCallback;
        }

		public void cleanup()
        {
			this._action = null;
        }

		/// <summary>
		/// Does nothing when no callback is registered or the data is null.
		/// </summary>
		public void invokeAction(string pData)
        {
			if (this._action == null || pData == null)
			{
				return;
			}
			this._action.Invoke(pData);
        }

		/// <summary>
		/// Because this is async void, callers cannot await it. The ItemTextColor and
		/// ItemBackgroundColor resources must exist and be Xamarin colors for the casts below.
		/// </summary>
		public async void externalOpenUrl(string pUrl)
        {
			BrowserLaunchOptions options = new BrowserLaunchOptions
			{
				LaunchMode = BrowserLaunchMode.SystemPreferred,
				TitleMode = BrowserTitleMode.Show,
				PreferredToolbarColor = (System.Drawing.Color)(Color)Application.Current.Resources["ItemTextColor"],
				PreferredControlColor = (System.Drawing.Color)(Color)Application.Current.Resources["ItemBackgroundColor"]
			};

			await Browser.OpenAsync(pUrl, options);
		}
    }
}
