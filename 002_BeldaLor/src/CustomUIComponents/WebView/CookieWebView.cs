/*
 * A Xamarin.Forms WebView that carries a settable map of string headers, empty at first.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.WebView
{
	public class CookieWebView : Xamarin.Forms.WebView
	{
		public Dictionary<string, string> headers { get; set; } = new Dictionary<string, string>();
	}
}
