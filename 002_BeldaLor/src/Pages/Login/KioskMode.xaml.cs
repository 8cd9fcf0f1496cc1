/*
 * Runs a kiosk page for virtual clock punches. It logs in with credentials stored in application
 * properties and opens a kiosk transaction handle. It then syncs the clock from the server and
 * starts three timers: a one-second display tick, a three-minute server time sync and a ten-second
 * online check. _KioskOnline, _HwdKiosk, _DeviceId and UserPosition are shared by the login, timer
 * and punch paths, and they decide whether a punch goes to the server or into the local SQLite
 * table. While offline, the displayed time is rebuilt from sync values that GetTimeFromServer
 * persisted.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Database.Models;
using PelneRix.Database.SqLite;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.VirtualClockInClockOut;
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Syncfusion.XForms.ComboBox;
using PelneRix.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using GeoTimeZone;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace BeldaLor.Pages.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KioskMode : Login, IRecognitionCamera
	{
		readonly IVirtualClockInClockOutService _VirtualClock;
		int _DeviceId;
		/// <summary>
		/// Transaction handle returned by CreateHwdKiosk, used by the time sync and punch requests
		/// and ended in OnDisappearing; zero means no handle was obtained.
		/// </summary>
		uint _HwdKiosk;
		readonly IDictionary<string, object> _AppProps;
		/// <summary>
		/// Loaded from the persisted properties by the offline path of the ClockTime getter;
		/// MarcarPonto_Tapped refuses offline punches while App.elapsedRealtime is below it.
		/// </summary>
		long _InitialElapsedRealtime;

		/// <summary>
		/// Every assignment also updates LblOfflineIsVisible, so the offline label is shown exactly
		/// when this is false.
		/// </summary>
		private bool _KioskOnline
		{
			get => this.AuxKioskOnline;
			set
			{
				this.AuxKioskOnline = value;
				this._viewModel.LblOfflineIsVisible = !value;
			}
		}

		private bool AuxKioskOnline;
		private bool _UtilizaGpsTmz = false;
		System.Timers.Timer _TimerRelogio;
		System.Timers.Timer _TimerGetTimeFromServer;
		System.Timers.Timer _TimerVerifyOnline;
		DateTime _ClockTime;
		/// <summary>
		/// Online, the getter returns the field that the one-second timer advances. Offline, the
		/// setter's value is ignored: the getter uses DateTime.Now when Android automatic date-time
		/// is on, and otherwise rebuilds the time from the keys persisted by GetTimeFromServer,
		/// which must already exist.
		/// </summary>
		DateTime ClockTime
		{
			get
			{
				if (_KioskOnline)
					return _ClockTime;

				if (App.IsAutoDateTimeAndroid())
					return DateTime.Now;

				_AppProps.TryGetValue("dateTimeSync", out object dateTimeSync);
				_AppProps.TryGetValue("initialElapsedRealtime", out object initialElapsedRealtime);
				_AppProps.TryGetValue("dateTimeSyncDif", out object dateTimeSyncDif);

				DateTime DateTimeStore = Convert.ToDateTime(dateTimeSync.ToString());
				// Reading the offline clock also refreshes _InitialElapsedRealtime as a side
				// effect.
				this._InitialElapsedRealtime = long.Parse(initialElapsedRealtime.ToString());

				// Whole seconds are kept. Example: server time 10:00:00 was stored while the
				// device read 10:02:00, so dateTimeSyncDif is 120000. At device time 10:07:30, 450
				// s gives 450000, minus 120000 leaves 330000, and the result is 10:05:30.
				long milliseconds = ((int)(DateTime.Now - DateTimeStore).TotalSeconds) * 1000;
				milliseconds -= Convert.ToInt64(dateTimeSyncDif);

				return DateTimeStore.AddMilliseconds(milliseconds);
			}
			set => _ClockTime = value;
		}
		Xamarin.Essentials.Location UserPosition;

		private int _AccessIdentificationType;
		/// <summary>
		/// Online, this returns the value set by GetTimeFromServer. Offline, it is re-read from
		/// properties, and a missing or unparsable value yields 0, which falls to the default case
		/// in MarcarPonto_Tapped and does nothing.
		/// </summary>
		private int AccessIdentificationType
		{
			get
			{
				if (_KioskOnline)
					return _AccessIdentificationType;

				_AppProps.TryGetValue("accessIdentificationType", out object accessIdentificationType);
				Int32.TryParse(accessIdentificationType?.ToString(), out _AccessIdentificationType);
				return _AccessIdentificationType;
			}
			set => _AccessIdentificationType = value;
		}

		/// <summary>
		/// Runs the full initialization first, then persists the kiosk credentials that DoLogin
		/// reads back.
		/// </summary>
		public KioskMode(string pServerContext, string pUser, string pPassword, string pDeviceId) : this(pServerContext)
		{
			SaveConfigKiosk(pUser, pPassword, pDeviceId);
		}

		/// <summary>
		/// The timers start as null so that StartTimers creates each of them once.
		/// </summary>
		public KioskMode(string pServerContext) : base(pServerContext)
		{
			_viewModel = new LoginViewModel();
			_VirtualClock = new VirtualClockInClockOutRemote(App.client, "", App.database, Xamarin.Forms.Application.Current.Properties);
			_AppProps = Application.Current.Properties;

			InitializeComponent();

			BindingContext = _viewModel;
			canHideActivityIndicatorAfterInitialize = false;
			LblTimeServer.Text = getDisplayString("PunchClockTimeServer");
			LblTitle.Text = getDisplayString("VirtualClockInClockOutMenuTitle").ToUpper();

			_viewModel.LblOfflineIsVisible = false;

			_TimerRelogio = null;
			_TimerGetTimeFromServer = null;
			_TimerVerifyOnline = null;

			App.OnAppResume += App_OnAppResume;
		}

		/// <summary>
		/// Assumes the connection was lost while suspended, then runs the online check at once, so
		/// a reachable server triggers a fresh DoLogin.
		/// </summary>
		private void App_OnAppResume()
		{
			this._KioskOnline = false;
			this._TimerVerifyOnline_Elapsed(null, null);
		}

		/// <summary>
		/// Leaves UserPosition null after a mock location or any failure; every caller treats null
		/// as a reason to stop.
		/// </summary>
		private async Task CarregaGeolocalizacao()
		{
			try
			{
				UserPosition = await Xamarin.Essentials.Geolocation.GetLocationAsync(
					new Xamarin.Essentials.GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.Medium));
				if (UserPosition != null && UserPosition.IsFromMockProvider)
				{
					ScreenUtils.showException(this.getDisplayString("MockLocationNotAllowed"));
					UserPosition = null;
				}
			}
			catch
			{
				ScreenUtils.showException(this.getDisplayString("ToUseVirtualClockMustBeLocationEnabled"));
				UserPosition = null;
			}
		}

		/// <summary>
		/// A null password is stored as an empty string, so DoLogin's null check only fires when no
		/// password was ever saved.
		/// </summary>
		private async void SaveConfigKiosk(string pUser, string pPassword, string pDeviceId)
		{
			if (pPassword == null)
				pPassword = "";

			_AppProps["KioskModeLogin"] = pUser;
			_AppProps["KioskModePassword"] = pPassword;
			_AppProps["KioskModeDeviceId"] = pDeviceId;
			await Xamarin.Forms.Application.Current.SavePropertiesAsync();
		}

		/// <summary>
		/// Login needs internet and a true result from App.client.login. A false result leaves
		/// _KioskOnline as it was, and an exception sets it offline. In every case it then fetches
		/// a position, and it syncs time and starts timers only when a position was obtained.
		/// </summary>
		private async void DoLogin()
		{
			showOrHideFullPageActivityIndicator(true);

			try
			{
				_AppProps.TryGetValue("KioskModeLogin", out object User);
				_AppProps.TryGetValue("KioskModePassword", out object Password);
				_AppProps.TryGetValue("KioskModeDeviceId", out object DeviceId);
				// A missing or unparsable device id leaves _DeviceId at 0, and MarcarPonto_Tapped
				// then reports ErrorDeviceIdEmpty.
				int.TryParse(DeviceId?.ToString(), out _DeviceId);

				if (Password == null)
				{
					ScreenUtils.showException(getDisplayString("ErrorPasswordEmpty"));
					return;
				}

				if (_viewModel.hasInternet)
				{
					try
					{
						if (await App.client.login(User.ToString().Trim(), Password.ToString().Trim(), _viewModel.tenantName, "", -1))
						{
							// The handle must exist before any later request, since
							// GetTimeFromServer and DoPunch send through _HwdKiosk.
							await this.CreateHwdKiosk();
							SendOfflineEntrys(true);
							FillComboLanguages();
							_KioskOnline = true;

							try
							{
								SavePushIdent("", "", _appProps.ContainsKey("devicename") ? (string)_appProps["devicename"] : "");
							}
							catch { }
						}
					}
					catch
					{
						_KioskOnline = false;
					}
				}

				// Without a position the timers never start, so LblTime is not updated.
				await CarregaGeolocalizacao();
				if (UserPosition != null)
				{
					await GetTimeFromServer();
					StartTimers();
				}
			}
			finally
			{
				showOrHideFullPageActivityIndicator(false);
			}
			
		}
		/// <summary>
		/// Runs on the main thread. It selects the server language whose culture name matches the
		/// current culture, falling back to the first one. If the server list is null, the English
		/// spec stays selected; if it is empty, the selection becomes null.
		/// </summary>
		void FillComboLanguages()
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				var CurrCulture = App.currentCultureInfo.Name;
				_viewModel.selectedLanguage = new CydaNiaSpecs(CydaNia.alEnglish);
				_viewModel.availableLanguages.Clear();

				if (App.client.availableLanguages != null)
				{
					CydaNiaSpecs CydaNiaAdd = null;
					foreach (var item in App.client.availableLanguages)
					{
						var lang = new CydaNiaSpecs(item);
						_viewModel.availableLanguages.Add(lang);

						if (string.Equals(item.getCultureInfo().Name, CurrCulture))
							CydaNiaAdd = lang;
					}

					//1º Idioma do servidor
					if (CydaNiaAdd == null && _viewModel.availableLanguages.Count > 0)
						CydaNiaAdd = _viewModel.availableLanguages[0];

					_viewModel.selectedLanguage = CydaNiaAdd;
				}
			});
		}

		/// <summary>
		/// DoLogin and AplicaPersonalizacao are async void, so this returns true before either
		/// finishes. The extra geolocation call runs alongside DoLogin's own call.
		/// </summary>
		protected override bool internalInitialize()
		{
			App.statusBarService.setStatusBarColor(Xamarin.Forms.Color.Black);

			// The stored tenantName is cast to string, so it must have been saved as a string.
			if (_appProps.TryGetValue("tenantName", out object tenantname) && !string.IsNullOrWhiteSpace((string)tenantname))
				_viewModel.tenantName = tenantname.ToString().Trim();

			if (_appProps.TryGetValue("UtilizaGpsTmz", out object utilizaGPS) && (bool)utilizaGPS)
				this._UtilizaGpsTmz = true;

			AplicaPersonalizacao();
			DoLogin();
			_ = CarregaGeolocalizacao().ConfigureAwait(false);
			return true;
		}

		private async void AplicaPersonalizacao()
		{
			await new CustomizationService().getCustomerCustomizationFromDispatcher(_viewModel.tenantName);
		}

		protected override void internalFinalize(List<Task> pEndTasks)
		{
		}

		/// <summary>
		/// Removing the handler before adding it keeps one subscription, since the constructor
		/// already subscribed.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			App.OnAppResume -= App_OnAppResume;
			App.OnAppResume += App_OnAppResume;
		}

		protected override void OnDisappearing()
		{
			App.OnAppResume -= App_OnAppResume;
			TerminateHwdKiosk();
			StopTimers();
			base.OnDisappearing();
		}

		/// <summary>
		/// Checks only _TimerRelogio because StartTimers creates all three together and this method
		/// clears all three.
		/// </summary>
		private void StopTimers()
		{
			if (_TimerRelogio != null)
			{
				_TimerRelogio.Stop();
				_TimerRelogio.Dispose();
				_TimerRelogio = null;

				_TimerGetTimeFromServer.Stop();
				_TimerGetTimeFromServer.Dispose();
				_TimerGetTimeFromServer = null;

				_TimerVerifyOnline.Stop();
				_TimerVerifyOnline.Dispose();
				_TimerVerifyOnline = null;
			}
		}

		private void lblBtServerAddressConfig_Tapped(object pSender, EventArgs pE)
		{
			App.setMainPage(new Configuration.ServerConfigManual());
		}

		/// <summary>
		/// Sends one identity request and keeps the second tuple element as the kiosk handle.
		/// </summary>
		private async Task CreateHwdKiosk()
		{
			using (RPCBuffer Buf = new RPCBuffer())
			{
				RequestPair[] Requests = {
							new RequestPair((uint)ApCommands.vc1w_vc1pIdentity, Buf)
						};

				(_, uint HwdKiosk, _, _) = await App.client.simpleTransactionExecute("VirtualClockInClockOutMobileKiosk", this.serverContext, Requests, new uint[] { (uint)ApCommands.vc1w_vc1pIdentity }, -1);
				_HwdKiosk = HwdKiosk;
			}

		}

		/// <summary>
		/// Failures are ignored, and _HwdKiosk is not reset afterward.
		/// </summary>
		private async void TerminateHwdKiosk()
		{
			try
			{
				if (_HwdKiosk > 0)
					await App.client.transactionTerminate(_HwdKiosk, -1);
			}
			catch { }
		}

		/// <summary>
		/// Intervals are 1000 ms, 180000 ms (three minutes) and 10000 ms. The null checks stop
		/// repeated DoLogin calls from stacking duplicate timers.
		/// </summary>
		private void StartTimers()
		{
			if (_TimerRelogio == null)
			{
				_TimerRelogio = new System.Timers.Timer(1000);
				_TimerRelogio.Elapsed += _TimerRelogio_Elapsed;
				_TimerRelogio.Start();
			}

			if (_TimerGetTimeFromServer == null)
			{
				_TimerGetTimeFromServer = new System.Timers.Timer(1000 * 60 * 3);
				_TimerGetTimeFromServer.Elapsed += _TimerGetTimeFromServer_Elapsed;
				_TimerGetTimeFromServer.Start();
			}

			if (_TimerVerifyOnline == null)
			{
				_TimerVerifyOnline = new System.Timers.Timer(1000 * 10);
				_TimerVerifyOnline.Elapsed += _TimerVerifyOnline_Elapsed;
				_TimerVerifyOnline.Start();
			}
		}

		/// <summary>
		/// Without internet it only marks the kiosk offline. Otherwise it starts a server check
		/// that is not awaited.
		/// </summary>
		private void _TimerVerifyOnline_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (!_viewModel.hasInternet)
			{
				_KioskOnline = false;
				return;
			}
			CheckConnectionServer().ConfigureAwait(true);
		}

		private void _TimerGetTimeFromServer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (_KioskOnline)
				GetTimeFromServer().ConfigureAwait(true);
		}

		/// <summary>
		/// Runs on a timer thread. The added second only matters online, because the offline getter
		/// ignores the field. The label update is marshalled to the main thread.
		/// </summary>
		private void _TimerRelogio_Elapsed(object sender, ElapsedEventArgs e)
		{
			ClockTime = ClockTime.AddSeconds(1);
			Device.BeginInvokeOnMainThread(() => LblTime.Text = ClockTime.ToString(@"HH:mm"));
		}

		/// <summary>
		/// A full DoLogin happens only when the kiosk was offline and the server answers reOK.
		/// </summary>
		private async Task CheckConnectionServer()
		{
			try
			{
				var (ExecRes, _) = await App.client.serverConnect("");

				if (!_KioskOnline && ExecRes == ExecutionResult.reOK)
					DoLogin();
			}
			catch
			{
				_KioskOnline = false;
			}
		}

		/// <summary>
		/// Response field 0 is the server time, field 1 the access identification type (12 when
		/// absent) and field 2 the GPS time zone flag (false when absent). Any failure or non-OK
		/// result marks the kiosk offline.
		/// </summary>
		private async Task GetTimeFromServer()
		{
			try
			{
				using (RPCBuffer Buf = new RPCBuffer())
				{
					Buf.writeIntField(true, _DeviceId);

					RequestPair[] Requests = {
						new RequestPair((uint)ApCommands.vc1r_VirtualClock, Buf)
					};

					(ExecutionResult ExecRes, RequestPair[] Responses, _) =
						await App.client.simpleTransactionExecute(_HwdKiosk, Requests, new uint[] { 1895936001u }, -1);
					if (ExecRes != ExecutionResult.reOK)
					{
						this._KioskOnline = false;
						return;
					}

					DateTime dh = Responses[0].buffer.fieldAsDateTime[0];
					this.AccessIdentificationType = Responses[0].buffer.fieldCount > 1 ? Responses[0].buffer.fieldAsInt[1] : 12;
					this._appProps["UtilizaGpsTmz"] = this._UtilizaGpsTmz = Responses[0].buffer.fieldCount > 2 ? Responses[0].buffer.fieldAsBool[2] : false;
					if (this._UtilizaGpsTmz)
					{
						// Looks up the time zone from the current coordinates and treats the
						// server time as UTC, converting it to that zone.
						var _timeZone = TimeZoneInfo.FindSystemTimeZoneById(GeoTimeZone.TimeZoneLookup.GetTimeZone(this.UserPosition.Latitude, this.UserPosition.Longitude).Result);
						var regionDateTime = TimeZoneInfo.ConvertTimeFromUtc(dh, _timeZone);
						this.ClockTime = regionDateTime;
					}
					else
					{
						this.ClockTime = dh;
					}

					_AppProps["dateTimeSync"] = ClockTime;
					// The offset between device time and synced time, in whole seconds times 1000,
					// is what the offline ClockTime getter subtracts.
					_AppProps["dateTimeSyncDif"] = (int)(DateTime.Now - ClockTime).TotalSeconds * 1000;
					_AppProps["initialElapsedRealtime"] = App.elapsedRealtime;
					_AppProps["accessIdentificationType"] = Responses[0].buffer.fieldCount > 1 ? Responses[0].buffer.fieldAsInt[1] : 12;

					await Xamarin.Forms.Application.Current.SavePropertiesAsync();
				}
			}
			catch
			{
				_KioskOnline = false;
			}
		}

		private async void MarcarPonto_Tapped(object sender, EventArgs e)
		{
			showOrHideFullPageActivityIndicator(true);
			try
			{
				// Offline punches need automatic date-time and an elapsedRealtime not below the
				// stored value; otherwise the user sees DateTimeNotSincronized.
				if (!_KioskOnline && (!App.IsAutoDateTime() || App.elapsedRealtime < _InitialElapsedRealtime))
				{
					ScreenUtils.showException(this.getDisplayString("DateTimeNotSincronized"));
					return;
				}

				if (_DeviceId > 0)
				{
					await CarregaGeolocalizacao();
					if (UserPosition != null)
					{
						// Type 7 asks for user and password, 12 opens the recognition camera, and
						// 13 and 14 open the QR scanner, passing true only for 14; any other value
						// does nothing.
						switch (AccessIdentificationType)
						{
							case 7:
								ScreenUtils.PromptUserPass(async (string user, string pwd) => DoPunch(null, String.Empty, user, pwd));
								break;
							case 12:
								await ScreenUtils.ShowRecognitionCamera(this);
								break;
							case 13:
							case 14:
								await ScreenUtils.ShowQrCodeScanner(new QrCodeRead((text) =>
								{
									// Empty or whitespace-only scans are rejected; otherwise the
									// scanned text is sent as the badge with no photo.
									if (string.IsNullOrEmpty(text?.Trim()))
										ScreenUtils.showException(this.getDisplayString("InvalidGAQrCode"));
									else
									{
										DoPunch(null, text);
									}
								}), AccessIdentificationType.Equals(14));
								break;
							default:
								break;
						}
					}
				}
				else
					ScreenUtils.showException(getDisplayString("ErrorDeviceIdEmpty"));
			}
			finally
			{
				showOrHideFullPageActivityIndicator(false);
			}
		}

		/// <summary>
		/// Used by the camera and QR paths, which send no credentials.
		/// </summary>
		public void DoPunch(byte[] pPunchPhoto, string pEmployeeBadge) => DoPunch(pPunchPhoto, pEmployeeBadge, string.Empty, string.Empty);

		/// <summary>
		/// Does nothing without a position. Online, it sends the punch through _HwdKiosk; offline,
		/// it inserts a local entry with employeeId 0 and the current ClockTime.
		/// </summary>
		public async void DoPunch(byte[] pPunchPhoto, string pEmployeeBadge, string user, string pwd)
		{
			bool PunchOk = false;
			string PunchMessage = "";
			bool HasError = false;

			if (UserPosition != null)
			{
				showOrHideFullPageActivityIndicator(true);
				try
				{
					if (_KioskOnline)
					{
						try
						{
							using (RPCBuffer Buf = new RPCBuffer())
							{
								// Request fields in order: device id, Base64 photo or empty,
								// badge, 0, false, latitude, longitude, clock time, then user and
								// password only when a user was given.
								Buf.writeIntField(true, _DeviceId);
								Buf.writeStringField(false, pPunchPhoto != null ? Convert.ToBase64String(pPunchPhoto) : "");
								Buf.writeStringField(false, pEmployeeBadge);
								Buf.writeIntField(false, 0);//modelo reconhecimento
								Buf.writeBoolField(false, false);//aberto
								Buf.writeFloatField(false, UserPosition.Latitude);
								Buf.writeFloatField(false, UserPosition.Longitude);
								Buf.writeDateTimeField(false, this.ClockTime);

								if (!string.IsNullOrEmpty(user))
								{
									Buf.writeStringField(true, user);
									Buf.writeStringField(true, pwd);
								}

								RequestPair[] Requests = {
									new RequestPair((uint)ApCommands.vc1p_VirtualClockPunch, Buf)
								};

								(ExecutionResult ExecRes, RequestPair[] Responses, string RetErrorString) =
									await App.client.simpleTransactionExecute(_HwdKiosk, Requests, new uint[] { (uint)ApCommands.vc1p_VirtualClockPunch }, -1);

								if (ExecRes != ExecutionResult.reOK)
								{
									PunchOk = false;
									PunchMessage = RetErrorString;
								}
								else
								{
									// After first(), field 0 holds the success flag and field 1
									// the message to show.
									Responses[0].buffer.first();

									PunchOk = Responses[0].buffer.fieldAsBool[0];
									PunchMessage = Responses[0].buffer.fieldAsString[1];
								}
							}
						}
						catch (Exception ex)
						{
							// An exception marks the kiosk offline, and HasError suppresses the
							// offline confirmation; this punch is not stored locally.
							ScreenUtils.showException("Erro de conexão, por favor tente novamente - " + ex.Message);

							_KioskOnline = false;
							HasError = true;
						}
					}
					else
					{
						var model = new TimesheetEntrySqLite(App.database);
						await model.insert(new TimesheetEntryModel()
						{
							employeeId = 0,
							entryDateTime = this.ClockTime,
							latitude = UserPosition.Latitude,
							longitude = UserPosition.Longitude,
							userName = user,
							deviceId = _DeviceId,
							userPassword = pwd,
							picture = pPunchPhoto,
							badge = pEmployeeBadge,
							useSSO = false
						});
					}
				}
				finally
				{
					showOrHideFullPageActivityIndicator(false);
				}

				// _KioskOnline is read again here, so a punch that failed with an exception shows
				// no toast, while a locally stored punch shows the offline confirmation.
				if (_KioskOnline)
				{
					if (PunchOk)
						ScreenUtils.showOkToast(PunchMessage);
					else
						ScreenUtils.showException(PunchMessage);
				}
				else if (!HasError)
					ScreenUtils.showOkToast(Translation.getValueFromResource("OfflineClockInOutConfirm"));
			}
		}

		/// <summary>
		/// Re-reads both label texts through getDisplayString on the main thread after the language
		/// selection changes.
		/// </summary>
		private void SfComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Device.BeginInvokeOnMainThread(() => { LblTimeServer.Text = getDisplayString("PunchClockTimeServer"); });
			Device.BeginInvokeOnMainThread(() => { LblTitle.Text = getDisplayString("VirtualClockInClockOutMenuTitle").ToUpper(); });
		}
	}
}
