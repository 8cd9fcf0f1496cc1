/*
 * Lets the user connect the app to a server by entering an address or alias: the address is
 * resolved and tested, an optional activation password and device name are requested, and the
 * settings are saved before the login page opens. doConnectClick is the entry point. It calls
 * AjusteURL to resolve or prefix the address, then serverConnect, then SenhaAtivacao, and hands
 * off to DoConnect to save application properties. The bound view model carries serverAddress,
 * tenantName and firstConnect between these steps and across repeated clicks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Client;
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace BeldaLor.Pages.Configuration
{
	public class ServerConfigBase : ContentPageBase
	{
		/// <summary>
		/// Read only by the QR-code branch of DoConnect, for the last user name and the language.
		/// </summary>
		protected ServerConnectionUserConfig _config;

		protected ServerConfigViewModel _viewModel;

		public ServerConfigBase( string pServerContext ) : base( pServerContext )
		{
			// Set as the binding context, so changes DoConnect later makes to its fields show up
			// on the page.
			_viewModel = new ServerConfigViewModel
			{
				nextStepButtonText = getDisplayString("Next")
			};

			BindingContext = _viewModel;
		}

		private bool checkCanTryLoginByMesage( string pMsg )
		{
			// Only "<connectionLost>" matches, ignoring case; a failed connect with that message
			// still goes on to the password check.
			return Array.Exists(new[] { "<connectionLost>" }, s => string.Equals(pMsg, s, StringComparison.OrdinalIgnoreCase));
		}

		protected async void doConnectClick( object pSender, bool pByQrCode = false)
		{
			showOrHideFullPageActivityIndicator(true);

			try
			{
				// AjusteURL may rewrite serverAddress, so the absolute-URI test must come after
				// it. An alias that cannot be resolved, such as "myportal", stays unchanged, fails
				// the test and reaches the message at the else branch.
				await AjusteURL();
                
				if (Uri.IsWellFormedUriString(_viewModel.serverAddress, UriKind.Absolute))
				{
					App.client.serverAddress = _viewModel.serverAddress;

					var (mResult, mMsg) = await App.client.serverConnect();

					if (mResult == ExecutionResult.reOK || 
					    (mResult != ExecutionResult.reOK && checkCanTryLoginByMesage(mMsg)) )
					{
						// A check-only call. When it returns true on a first connection, the user
						// is asked for a password and then a device name. Otherwise DoConnect runs
						// at once with an empty device name.
						if (await SenhaAtivacao(true, "") && _viewModel.firstConnect)
						{
						BeldaLor.Pages.PopUp.Popup ConfigSenha = new BeldaLor.Pages.PopUp.Popup(pSender)
								{
									HeightRequest = Application.Current.MainPage.Height * 0.5,
									WidthRequest = Application.Current.MainPage.Width * 0.95,
									animationType= BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight

								};

								ConfigSenha.contentTemplate = (new DataTemplate(() => {
								// The callback closes this popup and sends the typed password with
								// the check-only flag off. The device-name popup opens only if
								// that call returns true.
								return new LockByPassword(ConfigSenha, async (Senha) => {
									ConfigSenha.closePopup();
									if (await SenhaAtivacao(false, Senha))
									{
									BeldaLor.Pages.PopUp.Popup IdentifyDevice = new BeldaLor.Pages.PopUp.Popup(pSender)
										{
											HeightRequest = Application.Current.MainPage.Height * 0.5,
											WidthRequest = Application.Current.MainPage.Width * 0.95,
											animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight

										};
										IdentifyDevice.contentTemplate = (new DataTemplate(() => {
											return new IdentifyDevice(IdentifyDevice, (DeviceName) =>
											{
												IdentifyDevice.closePopup();
												// The chosen name is stored under "devicename" by
												// DoConnect.
												DoConnect(pByQrCode, DeviceName);
											});
										}));

										IdentifyDevice.showPopup();
									}
									else
									{
										ScreenUtils.showException(LocalizationExtension.getDisplayString("InvalidPassword"));
									}
								});
							}));

						ConfigSenha.showPopup();
						
						}
						else
						{
							DoConnect(pByQrCode, "");
						}
					}
					else
					{
						// Both branches reset the client to webDispatcherBaseUrl, so the failed
						// address is not kept. A communication error from an old mobile server
						// leads to the offer to download another app.
						if( mResult == ExecutionResult.reCommError && await App.client.isOldMobile() )
						{
							App.client.serverAddress = App.webDispatcherBaseUrl;

							showDownloadOldApp();
						}
						else
						{
							App.client.serverAddress = App.webDispatcherBaseUrl;

							showInvalidHrPortalMessage(mMsg);
						}
					}
				}
				else
				{
					showInvalidHrPortalMessage();
				}
			}
			finally
			{
				showOrHideFullPageActivityIndicator(false);
			}
		}

		/// <summary>
		/// Writes three fields in order: the check-only flag, the password and the trimmed tenant
		/// name, which may be null. The answer is read from field index 1 of the returned buffer.
		/// </summary>
		private async Task<bool> SenhaAtivacao(bool SomenteVerifica, string Senha)
		{

			var mParameters = new PelneRix.Buffer.RPCBuffer();

			mParameters.writeBoolField(true, SomenteVerifica);
			mParameters.writeStringField(false, Senha);
			mParameters.writeStringField(false, _viewModel.tenantName?.Trim());

			var mReturn = await App.client.MobileLockPassword(mParameters);

			return mReturn.fieldAsBool[1];

		}

		private async void DoConnect( bool pByQrCode = false, string deviceName = "")
		{
			var mProperties = Application.Current.Properties;

			mProperties[ "lastServerIsMultiTenancy" ] = App.client.isMultiTenancy;
			mProperties[ "devicename" ] = deviceName;

			// The QR path takes its user name and language from _config and skips the tenant
			// prompt.
			if (pByQrCode)
			{
				mProperties[ "lastLogin" ] = _config?.userName;
			App.currentCultureInfo = CydaNiaExtension.getCultureInfo((CydaNia)_config.languageId);
			}
			else
			if( App.client.isMultiTenancy && _viewModel.firstConnect)
			{
				// With a multi-tenant server on a first connect, a blank tenant and kiosk mode
				// off, the page clears firstConnect, relabels the button and shows the tenant
				// field. It returns before saving anything. On the next click firstConnect is
				// false, so this block and the password popup are skipped.
				if (string.IsNullOrEmpty(_viewModel.tenantName?.Trim()))
				{
					if (_viewModel.KioskModeNotActive)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							_viewModel.firstConnect = false;	//na próxima validação não entrará aqui.
							_viewModel.nextStepButtonText = getDisplayString("Connect");
							_viewModel.showTenantConfig = true;	//vai exibir o campo de tenant, pedindo para preenchê-lo
							return;
						});
						return;
					}
				}
			}

			mProperties[ "dispatcherBaseUrl" ] = _viewModel.serverAddress;
			mProperties[ "lastPassword" ] = string.Empty;
			// A blank or whitespace-only tenant is saved as "TALLARIO".
			mProperties[ "tenantName" ] = string.IsNullOrWhiteSpace( _viewModel.tenantName ) ? "TALLARIO" : _viewModel.tenantName.Trim();
			mProperties[ "appShowCredentialFields" ] = Convert.ToInt32( App.client.authenticationMode );

			// The properties are saved to storage before the page is replaced.
			await Application.Current.SavePropertiesAsync();

			App.setMainPage( new UserLogin() );
		}

		private async Task AjusteURL()
		{
			if( !_viewModel.serverAddress.ToLower().Contains( "https://" ) && !_viewModel.serverAddress.ToLower().Contains( "http://" ) )
			{
				if( !_viewModel.serverAddress.ToLower().Contains( ".com" ) && !_viewModel.serverAddress.ToLower().Contains( ".br" ) && !_viewModel.serverAddress.ToLower().Contains( "/" ))
				{
					var mParameters = new Dictionary<string, string>
					{
						{ "Alias", _viewModel.serverAddress },
					};

					var (mResult, mMsgErr) = await App.client.transactionExecuteWebServices( "ClientsCustomInfo/getUrlClient", mParameters );

					if( mResult )
					{
						try
						{
							// On success, the second tuple element holds the response body; a body
							// that cannot be parsed leaves the address unchanged.
							var mClientInfo = JsonConvert.DeserializeObject<ClientsCustomInfoResponse>( mMsgErr );

							if( mClientInfo.Sucess )
							{
								_viewModel.serverAddress = mClientInfo.Url;

							}
						}
						catch
						{
						}
					}
				}
				else
				{
					App.client.serverAddress = "https://" + _viewModel.serverAddress;

					var (mResult, _) = await App.client.serverConnect();

					if( mResult == ExecutionResult.reCommError )
					{
						App.client.serverAddress = "http://" + _viewModel.serverAddress;

						(mResult, _) = await App.client.serverConnect();

						if( mResult == ExecutionResult.reOK )
						{
							await App.client.serverDisconnect();

							_viewModel.serverAddress = "http://" + _viewModel.serverAddress;
						}
					}
					else if( mResult == ExecutionResult.reOK )
					{
						await App.client.serverDisconnect();

						_viewModel.serverAddress = "https://" + _viewModel.serverAddress;
					}
				}
			}

			// Always pushes the final address to the client, whether or not it was rewritten.
			App.client.serverAddress = _viewModel.serverAddress;
		}

		private void showInvalidHrPortalMessage( string pMsg = "" )
		{
			// " - " and the message are appended only when a message is given.
			ScreenUtils.showException( getDisplayString( "InvalidHrPortalAddress" ) + ( string.IsNullOrEmpty( pMsg ) ? string.Empty : " - " + pMsg ) );
		}

		private async void showDownloadOldApp()
		{
			if( ! await DisplayAlert(getDisplayString("ManuallySetup"), getDisplayString("DownloadOldApp"), getDisplayString("Yes"), getDisplayString("No")).ConfigureAwait(true))
			{
				return;
			}

			// iOS opens one link. Elsewhere, the second link is tried only if opening the first
			// throws.
			if( Device.RuntimePlatform == "iOS" )
			{
				await Launcher.TryOpenAsync(new Uri(getDisplayString("DownloadOldAppiOSUrl")));
			}
			else
			{
				try
				{
					await Launcher.TryOpenAsync( new Uri( getDisplayString( "DownloadOldAppAndroidUrl1" ) ) );
				}
				catch
				{
					await Launcher.TryOpenAsync( new Uri( getDisplayString( "DownloadOldAppAndroidUrl2" ) ) );
				}
			}
		}

		/// <summary>
		/// Nothing to release on finalize.
		/// </summary>
		protected override void internalFinalize( List<Task> pEndTasks )
		{
		}

		protected override bool internalInitialize()
		{
			// Initialization always reports success.
			return true;
		}

	}

	/// <summary>
	/// Shape of the alias-lookup JSON; the property names are matched against its keys when
	/// deserialized.
	/// </summary>
	public class ClientsCustomInfoResponse
	{
		public bool Sucess { get; set;}
		public string Url { get; set;}
	}
}
