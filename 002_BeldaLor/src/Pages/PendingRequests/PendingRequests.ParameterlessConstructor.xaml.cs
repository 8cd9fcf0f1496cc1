/*
 * Part of the pending-requests page: builds its XAML layout and holds a one-slot semaphore.
 */
using ApLibrary.ActiveDirectory;
using ApLibrary.Common;
using ApLibrary.Enums;
using ApLibrary.Extensions;
using ApLibrary.Interfaces;
using ApLibrary.Services.Toast;
using Newtonsoft.Json;
using Plugin.Multilingual;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.PendingRequests
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PendingRequests : ContentPageBase
	{
		/// <summary>
		/// Initial and maximum count of one, so only one caller holds it at a time.
		/// </summary>
		private readonly SemaphoreSlim _pendingActionSemaphore = new SemaphoreSlim(1, 1);
		public PendingRequests ()
		{
			// Builds the XAML controls, which stay unset before this call.
			InitializeComponent ();
		}
	}
}
