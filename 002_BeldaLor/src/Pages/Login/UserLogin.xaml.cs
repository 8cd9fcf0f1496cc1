/*
 * Runs the login screen: it restores the saved tenant, last user and password, then starts
 * customization, a server check, biometric setup and a mobile version check together.
 * updateServerStatus connects to the server off the UI thread and applies the result on the main
 * thread. While the server stays unreachable and the page is visible, it re-arms a 10-second
 * one-shot timer, and when the server is reachable it reloads languages and may open the biometric
 * prompt. doLogin checks the update flags, then picks one of three paths: a credential login, the
 * SSO page or an offline punch. _appProps and _viewModel carry state between these steps, and
 * _appProps is saved with SavePropertiesAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Security;

using Xamarin.Forms;
using PelneRix.Utils;
using PelneRix.Buffer;
using BeldaLor.Pages.PopUp;
using BeldaLor.Pages.MainAppPage;
using BeldaLor.Pages.Password;
using PelneRix.Client;
using BeldaLor.Pages.Configuration;
using BeldaLor.Pages.PrivacyTerm;
using BeldaLor.Pages.SecurityQuestions;
using BeldaLor.Helpers;
using Xamarin.Essentials;
using BeldaLor.Services;

using static BeldaLor.Helpers.LocalizationExtension;
using static BeldaLor.Helpers.ScreenUtils;
using BeldaLor.PlatformServices;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using BeldaLor.Pages.VirtualPunchInPunchOut;
using System.Threading;
using BeldaLor.Pages.MobileVersion;

using static BeldaLor.Helpers.LocalizationExtension;
using Xamarin.CommunityToolkit.Effects;

namespace BeldaLor.Pages.Login
{
	public partial class UserLogin : Login
	{
		/// <summary>
		/// Set while updateServerStatus runs, so overlapping calls from a network change, the retry
		/// timer or startup return at once instead of querying the server twice.
		/// </summary>
		bool _checkingServer = false;
		/// <summary>
		/// OnDisappearing cancels it, and the retry timer checks it, so no server check starts
		/// after the page is hidden.
		/// </summary>
		readonly CancellationTokenSource _cancellationCheckServerTask;
		/// <summary>
		/// Guard against re-entry into doLogin, which the login button, the keyboard done action
		/// and a biometric success can all call.
		/// </summary>
		bool _loginMutext = false;
		bool _schedulingCheckServer = false;

		private readonly string _ServerContext;
		private readonly Services.Biometric _biometricService;
		/// <summary>
		/// Passed to every fingerprint prompt on this page and cancelled before leaving for server
		/// configuration, which dismisses any prompt still open.
		/// </summary>
		private readonly CancellationTokenSource _biometricCancellation = new CancellationTokenSource();

		/// <summary>
		/// The view model is created and the network handler attached before InitializeComponent,
		/// and BindingContext is set afterwards so the XAML bindings resolve against this view
		/// model.
		/// </summary>
		public UserLogin(string pServerContext) : base(pServerContext)
		{			
			_viewModel = new LoginViewModel();
			
			_viewModel.networkConnectionChanged += viewModel_networkConnectionChanged;

			// Defaults until the first updateServerStatus finishes: the button reads as an online
			// login and the status reads as having no data connection.
			_viewModel.loginButtonText = getDisplayString("Login");
			_viewModel.serverStatus = getDisplayString("NoDataConnection");

			_cancellationCheckServerTask = new CancellationTokenSource();
			_biometricService = new Services.Biometric();
			_ServerContext = pServerContext;

			InitializeComponent();

			BindingContext = _viewModel;

			// On Android the password field's keyboard action submits the login, so the done key
			// works like the login button.
			if (Device.RuntimePlatform == Device.Android)
			{
				//show done button on keyboard
				//https://forums.xamarin.com/discussion/95040/use-completed-command-for-done-button-on-keyboard
				txtPassword.KeyBoardAction = new Command((p) =>
				{
					doLogin();
				});
            }



        }

        /// <summary>
        /// Same page with an empty server context.
        /// </summary>
        public UserLogin() : this(String.Empty)
        {
            
        }

        /// <summary>
        /// Called from updateServerStatus only when the credential fields are hidden; it copies the
        /// client's flag that shows the change-user option.
        /// </summary>
        private void LoginEntrarOutroUsuario()
        {       
            _viewModel.EnableUserLoginChange = App.client.EnableUserLoginChange;
        }

        private void onAppLanguageChanged(object pSender, PropertyChangedEventArgs pE)
		{
			// Same rule as updateServerStatus: the label is "Login" only when there is both
			// internet and a reachable server, otherwise it is the offline punch label.
			_viewModel.loginButtonText = getDisplayString( (_viewModel.hasInternet && _viewModel.serverAvailable) ? "Login" : "DoOfflinePunch");
        }

		private async void viewModel_networkConnectionChanged(object pSender, ConnectivityChangedEventArgs pE)
		{
			// Passes true, so a reconnect that reaches the server also reloads languages and may
			// prompt for biometrics.
			await updateServerStatus(true);
		}		

		void fillComboLanguages()
		{
			// Runs on the main thread because the bound language collection is changed. The
			// selection is the entry whose culture name matches the current app culture, otherwise
			// the first entry, and it stays null if the client gives no languages.
			Device.BeginInvokeOnMainThread(() =>
			{
				//Select current language in application
				string lCurrentCodigoIsoLingua = App.currentCultureInfo.Name;
				_viewModel.selectedLanguage = null;
				_viewModel.availableLanguages.Clear();

				if (App.client.availableLanguages != null)
				{
					CydaNiaSpecs peopleSelected = null;
					foreach (CydaNia language in App.client.availableLanguages)
					{
						CydaNiaSpecs lang = new CydaNiaSpecs(language);
						_viewModel.availableLanguages.Add(lang);

						// Ordinal, case-sensitive match: a current culture "pt-BR" selects only a
						// language whose culture name is exactly "pt-BR".
						if (string.Equals(language.getCultureInfo().Name, lCurrentCodigoIsoLingua))
							peopleSelected = lang;
					}

					if (peopleSelected == null && _viewModel.availableLanguages.Count > 0)
						peopleSelected = _viewModel.availableLanguages[0];
					
					_viewModel.selectedLanguage = peopleSelected;
					_viewModel.selectedLanguageName = peopleSelected?.languageName;
				}
			});
		}

		/* should be called from UI thread! */
		void scheduleCheckServer()
		{
			// Each call arms a single timer. The callback returns false, so it fires once;
			// repeated retries come from updateServerStatus calling back here after each check
			// that does not reach the server.
			if (_schedulingCheckServer)
				return;
			
			_schedulingCheckServer = true;

			try
			{
				Device.StartTimer(TimeSpan.FromSeconds(10), () =>
				{
					// After 10 seconds a check starts only if the page is still visible and the
					// server is still unavailable, which ends the retry loop once either condition
					// changes.
					if (!_cancellationCheckServerTask.IsCancellationRequested && !_viewModel.serverAvailable)
					{
						// The boxed true becomes pUpdateInfo, so a successful retry also fills
						// languages and may prompt for biometrics.
						Task.Factory.StartNew(updateServerStatus, true);
					}

					return false;
				});
			}
			finally
			{
				_schedulingCheckServer = false;
			}
		}

		/// <summary>
		/// pUpdateInfo is typed object so it can also be passed as the state argument of
		/// Task.Factory.StartNew, and it must hold a bool. All view-model changes happen in one
		/// main-thread block after the check.
		/// </summary>
		async Task updateServerStatus(object pUpdateInfo)
		{
			if (_checkingServer)
				return;

			bool serverAvailable = false;
			// These defaults remain when there is no internet or the connect call throws, leaving
			// the page unavailable with the no-connection text.
			string serverStatus = getDisplayString("NoDataConnection");
			
			try
			{
				_checkingServer = true;
				_viewModel.queryingServer = true;

				if (_viewModel.hasInternet)
				{
					// Connects with the tenant stored in app properties and uses only the result
					// code; the server counts as available only on reOK.
					ExecutionResult serverResult = (await App.client.serverConnect(_appProps["tenantName"].ToString())).Item1;					
					serverAvailable = (serverResult == ExecutionResult.reOK);
					// The server version is formatted into the localized template, and Trim drops
					// surrounding whitespace, for example when the version is empty.
					serverStatus = serverAvailable ?
						string.Format(getDisplayString("ServerOnline"), App.client.serverVersion).Trim() :
						getDisplayString("ServerOffline");
				}
				else
				{
					serverAvailable = false;
				}
			}
			catch (Exception pEx)
			{
				pEx.showException();
			}
			finally
			{
				// Cleared before the UI update is queued, so another check may begin while this
				// result is still being applied.
				_checkingServer = false;

				Device.BeginInvokeOnMainThread(async () =>
				{
					_viewModel.queryingServer = false;
					_viewModel.serverAvailable = serverAvailable;
					_viewModel.serverStatus = serverStatus;
					_viewModel.loginButtonText = serverAvailable ? getDisplayString("Login") : getDisplayString("DoOfflinePunch");

					if (serverAvailable)
					{
						// The authentication mode is kept as an int in app properties so it
						// persists across restarts.
						_appProps["appShowCredentialFields"] = Convert.ToInt32(App.client.authenticationMode);

					}
					
					// Properties are saved after every check, including failed ones.
					await Application.Current.SavePropertiesAsync();

					// Reads the value just set above. With the server available but pUpdateInfo
					// false (after a failed login), the else branch arms a timer, and that timer
					// then does nothing because the server is available.
					if (_viewModel.serverAvailable && (bool)pUpdateInfo)
					{
						fillComboLanguages();

						// Prompts only if biometrics are configured, the user has not turned them
						// off and the credential fields are shown.
						if (_biometricService.biometricAuthConfigured && !_biometricService.biometricAuthDisabledByUser && _viewModel.showCredentialFields)
						{
							await biometricAuthenticate();
						}
					}									
					else
					{
						scheduleCheckServer();
					}

                    if (!_viewModel.showCredentialFields)
                    {
                        LoginEntrarOutroUsuario();
                    }
                });
			}
		}

		/// <summary>
		/// The tenant name is put on the view model before initTasks because the customization
		/// request reads it from there. The method returns true even when a step throws, after
		/// showing the exception.
		/// </summary>
		protected override bool internalInitialize()
		{
			
			
			try
			{
				object lTenantName;

				if (_appProps.TryGetValue("tenantName", out lTenantName) &&
					!string.IsNullOrWhiteSpace((string)lTenantName))
				{
					_viewModel.tenantName = lTenantName.ToString().Trim();
				}
				// initTasks is async void and not awaited, so the rest of this method runs while
				// the startup tasks are still pending.
				initTasks();

				App.statusBarService.setStatusBarColor(Xamarin.Forms.Color.Black);

				// Offsets the top button bar by the status bar height on iOS only, with a height
				// of 58.
				AbsoluteLayout.SetLayoutBounds(layTopButtonBar, new Rectangle(0, Device.RuntimePlatform == Device.iOS ? App.statusBarHeight : 0, 1, 58));
				

				//Se existir o último login, recarrega
				object lLastLogin;
				
				// The last login fills the user field and also becomes lastUserLogged, which
				// doOfflinePunch compares against.
				if (_appProps.TryGetValue("lastLogin", out lLastLogin) &&
					!string.IsNullOrWhiteSpace((string)lLastLogin))
				{
					_viewModel.userName = lLastLogin.ToString().Trim();
					_viewModel.lastUserLogged = _viewModel.userName;
				} 

				loadLastPassword();
				
			}
			catch (Exception e) 
			{
				e.showException();
			}

			return true;
		}

		/// <summary>
		/// Moves a password from plain app properties into SecureStorage. The old property is
		/// always removed, but it is copied only when SecureStorage holds none. The password field
		/// is then filled only when saveCredentials is set and the field is still empty, so typed
		/// input is kept.
		/// </summary>
		private async void loadLastPassword()
		{
			try
			{
				string lLastPassword = await SecureStorage.GetAsync("lastPassword");

				object lStoredPassword;
				if (_appProps.TryGetValue("lastPassword", out lStoredPassword))
				{
					_appProps.Remove("lastPassword");
					if (string.IsNullOrWhiteSpace(lLastPassword) && lStoredPassword is string lOldPassword && !string.IsNullOrEmpty(lOldPassword))
					{
						lLastPassword = lOldPassword;
						await SecureStorage.SetAsync("lastPassword", lLastPassword);
					}
					await Application.Current.SavePropertiesAsync();
				}

				if (_viewModel.saveCredentials &&
					!string.IsNullOrWhiteSpace(lLastPassword) &&
					string.IsNullOrEmpty(_viewModel.userPassword))
				{
					_viewModel.userPassword = lLastPassword.Trim();
				}
			}
			catch (Exception e)
			{
				e.showException();
			}
		}

        private async void initTasks()
        {


			// Runs the four startup tasks at once and waits for all of them; because the method is
			// async void, a failure surfaces on the awaiting context.
			await Task.WhenAll(new CustomizationService().getCustomerCustomizationFromDispatcher(_viewModel.tenantName), updateServerStatus(true), _biometricService.initialize(),MobileVersion());			
		}

		private async Task MobileVersion()
		{
			(bool temAtualizacaoMobile, bool atualizacaoObrigatorioMobile) = await BeldaLor.Pages.MobileVersion.VerifyMobileVersion.DoVerify();
			
			// doLogin reads these two flags before every login attempt.
			_appProps["temAtualizacaoMobile"] = (bool)temAtualizacaoMobile;
			_appProps["atualizacaoObrigatorioMobile"] = (bool)atualizacaoObrigatorioMobile;
			
			await Application.Current.SavePropertiesAsync();
		}

		/// <summary>
		/// Detaches the handlers and keyboard action attached to this page's controls and view
		/// model.
		/// </summary>
		protected override void internalFinalize(List<Task> pEndTasks)
		{
			btnLogin.Clicked -= btnLogin_Clicked;
			btnForgotPassword.Clicked -= btnForgotPassword_Clicked;

			((Entry)txtPassword).Completed -= btnLogin_Clicked;

			txtPassword.KeyBoardAction = null;
			_viewModel.networkConnectionChanged -= viewModel_networkConnectionChanged;
		}

		/// <summary>
		/// Async void: PostLoginActions does not await it, and only the part before the first await
		/// runs before PostLoginActions continues and clears the fields. Biometric state is reset
		/// when the new user differs from the previous one.
		/// </summary>
		async void saveLastLoginInfo()
		{
			if (!_viewModel.lastUserLogged.Equals(App.client.userName))
			{
				_biometricService.resetBiometricsState();
			}
			_viewModel.lastUserLogged = App.client.userName;

			_appProps["lastLogin"] = _viewModel.lastUserLogged;

			_appProps["lastLoginUserId"] = App.client.idUser;

			// The password and the save flag are captured before the first await, because
			// PostLoginActions empties userPassword right afterwards.
			string lPassword = _viewModel.userPassword;
			bool lSaveCredentials = _viewModel.saveCredentials;

			// The plain property is dropped; the password is kept only in SecureStorage, and only
			// when saving is enabled and it is non-empty.
			_appProps.Remove("lastPassword");

			await Application.Current.SavePropertiesAsync();

			try
			{
				if (lSaveCredentials && !string.IsNullOrEmpty(lPassword))
					await SecureStorage.SetAsync("lastPassword", lPassword);
				else
					SecureStorage.Remove("lastPassword");
			}
			catch (Exception e)
			{
				e.showException();
			}
		}

		/// <summary>
		/// Second-factor popup at 95% of the page width and 60% of its height, shown with the
		/// server's message for the user.
		/// </summary>
		public void DoAuthenticationFactor(string pMsgUser)
		{
			BeldaLor.Pages.PopUp.Popup popupFactor = new BeldaLor.Pages.PopUp.Popup(null)
			{
				animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight,
				WidthRequest = Application.Current.MainPage.Width * 0.95,
				HeightRequest = Application.Current.MainPage.Height * 0.6
			};

			popupFactor.contentTemplate = new DataTemplate(() =>
			{
				return new BeldaLor.Pages.Password.AuthenticationFactor(pMsgUser , popupFactor,this);
			});
			popupFactor.showPopup();
		}

		public void ShowSecurityQuestions()
		{
			// Shown only when ModelPasswordReset is 3 and HasQuestionNResponse is true.
			if (App.client.ModelPasswordReset == 3 && App.client.HasQuestionNResponse)
			{
			  BeldaLor.Pages.PopUp.Popup popupNotification = new BeldaLor.Pages.PopUp.Popup(null)
				{
					animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight,
					WidthRequest = Application.Current.MainPage.Width * 0.95,
					HeightRequest = Application.Current.MainPage.Height * 0.5
				};
				popupNotification.contentTemplate = new DataTemplate(() =>
				{
					return new BeldaLor.Pages.SecurityQuestions.NotificationQuestion(popupNotification, this);

				});
				popupNotification.showPopup();
			}	
		}

		/// <summary>
		/// Order matters: settings are awaited first; the fields are cleared only after
		/// saveLastLoginInfo has captured them and the biometric credentials have been saved; the
		/// main page is swapped in before the privacy term popup is shown over it.
		/// </summary>
		public async Task PostLoginActions()
		{
			await loadUserSettings().ConfigureAwait(true);
			saveLastLoginInfo();
			SaveConfigTimesheet();
			// An empty device name is sent when none is stored.
			SavePushIdent(App.client.userName, DependencyService.Get<ISettingsService>().GetPushID(), _appProps.ContainsKey("devicename") ? (string)_appProps["devicename"] : "");
			ShowSecurityQuestions();
		    await loadUserWorkareas();

			await GetBadgeQtdPendingGrid();
			await GetDigitalDocumentQtyGrid();
			// Biometric login data is saved only for non-SSO logins, and the SSO branch of doLogin
			// sets UseSSO.
			if (!App.client.UseSSO)
            {
				await _biometricService.saveLoginInfoForBiometricAuth(_viewModel.userName, _viewModel.userPassword);
			}
									
			SendOfflineEntrys(false);

			//Limpa dados
			_viewModel.userName = String.Empty;
			_viewModel.userPassword = String.Empty;

			App.statusBarService.updateStatusBarColor();

			App.setMainPage(new MainPage());
			try
			{
				// The term popup cannot be closed by tapping the background and requires
				// acceptance.
				if (!_acceptTermLGPD)
				{
					BeldaLor.Pages.PopUp.Popup popupSelecionarImagemFundo = new BeldaLor.Pages.PopUp.Popup(null)
					{
						CloseWhenBackgroundIsClicked = false,
						animationDuration = 300,
						animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromBottom
					};
					popupSelecionarImagemFundo.contentTemplate = new DataTemplate(() => {
						return new PrivacyTermPopUpView(popupSelecionarImagemFundo) { needAcceptTerm = true };
					});

					popupSelecionarImagemFundo.showPopup();
				}
				
			}
			catch (Exception e)
			{
				//Algum problema ao salvar o termo aceito ou passar para a proxima pagina, apenas retorna para a tela inicial
				e.showException();
				// On failure the status is refreshed with false, so no biometric prompt or
				// language reload follows.
				await updateServerStatus(false);
				return;
			}
		}
		
		/// <summary>
		/// doLogin passes false for a mandatory update and then abandons the login, and true for an
		/// optional update and goes on.
		/// </summary>
		private void ShowAlertMobileVersion(bool OnlyAlert)
		{
			BeldaLor.Pages.PopUp.Popup popupAlert = new BeldaLor.Pages.PopUp.Popup(null)
			{
				animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight ,
				HeightRequest = 200 ,
				WidthRequest = 300
			};
			popupAlert.contentTemplate = new DataTemplate(() =>
			{
				return new AlertVersion(popupAlert, OnlyAlert);
			});
			popupAlert.showPopup();	
		}
		public async void doLogin(bool pIsBiometric = false)
		{
			if (_loginMutext)
				return;

			_loginMutext = true;

			try
			{
				showOrHideFullPageActivityIndicator(true);

				try
				{
					bool temAtualizacaoMobile = false;
					bool atualizacaoObrigatorioMobile = false;
					object temAtualizacaoMobileProp, atualizacaoObrigatorioMobileProp;
					// Both flags must be stored; otherwise both stay false and no alert is shown.
					if (_appProps.TryGetValue("temAtualizacaoMobile", out temAtualizacaoMobileProp) && _appProps.TryGetValue("atualizacaoObrigatorioMobile", out atualizacaoObrigatorioMobileProp))
					{
						temAtualizacaoMobile = (bool)temAtualizacaoMobileProp;
						atualizacaoObrigatorioMobile = (bool)atualizacaoObrigatorioMobileProp;
					}
					if (temAtualizacaoMobile && atualizacaoObrigatorioMobile)
					{						
						ShowAlertMobileVersion(false);
						return;
					}
					if (temAtualizacaoMobile)
					{
						ShowAlertMobileVersion(true);
					}

					string user, pass;
					(user, pass) = await getUserAndPassword(pIsBiometric);

					// The online path needs both internet and a reachable server; anything else
					// falls through to the offline punch.
					if (_viewModel.hasInternet && _viewModel.serverAvailable)
					{
						// Credentials are used when the fields are shown or the user forced them;
						// otherwise the SSO page takes over.
						if(_viewModel.showCredentialFields || _viewModel.ForceLoginCredential)
                        {						    
						    try
						    {
						    	// A false result is turned into an exception, so it is handled
						    	// like any other error: the message is shown and the status
						    	// refreshed.
						    	bool loginOk = await App.client.login(user, pass, _viewModel.tenantName, DependencyService.Get<ISettingsService>().GetPushID());
						    	if (!loginOk)
						    		throw new Exception("Invalid cookie.");
						    }
						    catch (ERPCErrorTyped ex)
						    {
						    	// A password-change error opens the change-password popup with the
						    	// credentials just typed and stops the login here.
						    	if (ex.ErrorType.Equals(EnumUtils.ApErrorType.etNeedChangePassword))
						    	{					    		
						    		DoChangePassword(user, pass);
						    		return;
						    	}				    	
						    	else
						    	{
						    		ex.showException();
						    		await updateServerStatus(false);
						    		return;
						    	}
						    }
						    catch (Exception ex)
						    {
						    	ex.showException();
						    	await updateServerStatus(false);
						    	return;
						    }
						    		
						    // Any positive factor count hands off to the second-factor popup, and
						    // PostLoginActions is not run from here.
						    if (App.client.AuthenticationFactor > 0)
						    {
						    	DoAuthenticationFactor(App.client.UserMsgAuthenticationFactor);
						    	return;
						    }

						    await PostLoginActions();
						}
                        else
                        {
							App.setMainPage(new SsoLogins(_viewModel, serverContext));
							App.client.UseSSO = true;

							return;
						}						
					}
					else
					{
						// The offline punch runs only while the login button is visible.
						if (btnLogin.IsVisible)
						    await doOfflinePunch(user, pass);
					}				
			}
				catch (Exception e)
				{
					e.showException();
				}
			}
			finally
			{
				// Always reset, including after the early returns above, so the next attempt is
				// not blocked.
				_loginMutext = false;
				showOrHideFullPageActivityIndicator(false);
			}
		}

		/// <summary>
		/// Change-password popup prefilled with the tenant, user name and password it is given.
		/// </summary>
		private void DoChangePassword(string pUser, string pPassword)
		{
			BeldaLor.Pages.PopUp.Popup popupChangePassword = new BeldaLor.Pages.PopUp.Popup(null)
			{
				animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight,
			};

			popupChangePassword.contentTemplate = new DataTemplate(() =>
			{
				return new BeldaLor.Pages.Password.ChangePassword(popupChangePassword , this)
				{					
					TenantName = _viewModel.tenantName,
					Username = pUser,
					Password = pPassword
				};
			});
			popupChangePassword.showPopup();

		}
        private async Task doOfflinePunch(string pUser, string pPassword)
		{
			// Only the last user who logged in on this device may punch offline; anyone else gets
			// a warning. The title says the server is unavailable when there is internet, and that
			// the device is offline when there is not.
			if (pUser.Equals(_viewModel.lastUserLogged))
			{
				bool doit = await DisplayAlert(
					(_viewModel.hasInternet) ? getDisplayString("ServerUnavailable") : getDisplayString("YourDeviceIsOffline"), 
					getDisplayString("OfflineClockInOutMessage"),
					getDisplayString("DoPunch"),
					getDisplayString("Cancel"));

				if (doit)
				{
					#region Perimeter
					object temPerimetroConfigurado;

					_appProps.TryGetValue("TemPerimetroConfigurado", out temPerimetroConfigurado);

					// A missing property counts as no perimeter configured.
					Boolean resultPerimeter = temPerimetroConfigurado != null && (Boolean)temPerimetroConfigurado;

					if (resultPerimeter)
						resultPerimeter = !await App.VerifyAccessLocation();

					if (resultPerimeter)
					{
						App.OpenGPSPermission = true;
						App.setMainPage(new VirtualPunchInPunchOutPageRequestAccess(""));
					}
					else
					{
						
						#endregion
						// An empty password with biometrics enabled opens a fingerprint prompt. If
						// the biometric type is not None, this branch returns whatever the result,
						// even on cancel, and never reaches the password check below.
						if (pPassword == "" && _biometricService.biometricAuthConfigured && !_biometricService.biometricAuthDisabledByUser)
						{
							if (_biometricService.biometricAuthType != AuthenticationType.None)
							{
								string biometricReasonString = _biometricService.getBiometricDisplayString("Biometric{0}LoginReason");
								AuthenticationRequestConfiguration lAuthenticationConfiguration = new AuthenticationRequestConfiguration(getDisplayString("Identification"), biometricReasonString)
								{
									CancelTitle = getDisplayString("Cancel"),
									AllowAlternativeAuthentication = false
								};
								FingerprintAuthenticationResult lLoginResult = await CrossFingerprint.Current.AuthenticateAsync(lAuthenticationConfiguration, _biometricCancellation.Token);

								if (lLoginResult.Authenticated && lLoginResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
								{
									// After a successful fingerprint check, the stored password is
									// loaded through getUserAndPassword(true).
									pPassword = (await getUserAndPassword(true)).pass;
									#region Perimeter
									if (temPerimetroConfigurado != null && (Boolean)temPerimetroConfigurado)
									{
										await App.GetUserLocation();

										// The map page is used when a perimeter exists; the last
										// argument is true when the credential fields are hidden.
										App.setMainPage(new VirtualPunchInPunchOutPage(true, pPassword, !_viewModel.showCredentialFields));

									}
									else
									{
										App.setMainPage(new VirtualPunchInPunchOutPageWithoutMap(true, pPassword, !_viewModel.showCredentialFields));
									}
								}
								#endregion
								return;
							}
						}
						// An empty password is rejected only when the credential fields are shown;
						// with hidden fields the punch goes ahead without one.
						if (pPassword == "" && _viewModel.showCredentialFields)
						{
							await DisplayAlert(getDisplayString("Alerts"), getDisplayString("PasswordMustInformed"), getDisplayString("Ok"));
						}
						else
						{
							#region Perimeter							
							if (temPerimetroConfigurado != null && (Boolean)temPerimetroConfigurado)
							{
								await App.GetUserLocation();
								
								App.setMainPage(new VirtualPunchInPunchOutPage(true, pPassword, !_viewModel.showCredentialFields));
							}
							else
							{
								App.setMainPage(new VirtualPunchInPunchOutPageWithoutMap(true, pPassword, !_viewModel.showCredentialFields));
                            }
						}
					}
				}
			}
            else
            {
				await DisplayAlert(getDisplayString("InvalidUser"), getDisplayString("OnlyLastUserCanClockInOut"), getDisplayString("Ok"));
			}
			#endregion
		}

		void btnLogin_Clicked(object pSender, EventArgs pE)
		{
			doLogin();
		}

		/// <summary>
		/// Reveals the user and password fields and sets ForceLoginCredential, so doLogin uses the
		/// credential path instead of SSO.
		/// </summary>
		void btn_ClickUserLoginChange(object pSender, EventArgs pE)
		{
			
			lblLogin.IsVisible = true;
			lblPassword.IsVisible = true;
			FrameUser.IsVisible = true;
			FramePassword.IsVisible = true;
			btnLoginChange.IsVisible = false;
			_viewModel.ForceLoginCredential = true;
		}

		async void btnForgotPassword_Clicked(object pSender, EventArgs pE)
		{
			showOrHideFullPageActivityIndicator(true);

			try
			{
				// A reset needs a user name; the server then says whether a reset is allowed and
				// which methods apply.
				if (String.IsNullOrEmpty(_viewModel.userName) || String.IsNullOrWhiteSpace(_viewModel.userName))
				{
					"Informe o usuário.".showException();
					return;
				}
				else
				{
					try
					{
						(bool ok, string message, List<string> addTypes) = await App.client.checkCanResetPassword(_viewModel.userName, _viewModel.tenantName).ConfigureAwait(true);
						if (ok)
						{
							BeldaLor.Pages.PopUp.Popup popupRecoveryPassword = new BeldaLor.Pages.PopUp.Popup(pSender)
							{
								animationType = BeldaLor.Pages.PopUp.PopupAnimationType.patSlideFromRight,
								CloseWhenBackgroundIsClicked = false,
								Title = getDisplayString("PasswordRecovery")
							};
							// The security-question popup is chosen only when the first reset type
							// mentions "SecurityQuestions"; otherwise the email-or-phone popup is
							// used.
							if (addTypes != null && addTypes.Count > 0 && addTypes[0].Contains("SecurityQuestions"))
							{
								popupRecoveryPassword.contentTemplate = new DataTemplate(() =>
								{
									return new BeldaLor.Pages.Password.ForgotPasswordSecQuestion(popupRecoveryPassword, addTypes)
									{
										ResetPassowrdCommand = new Command(async (pResp) =>
									{
										ObservableCollection<ItemPerguntas> lListaResp = (ObservableCollection<ItemPerguntas>)pResp;

										// Buffer layout: the user name, then each answer as its
										// question id followed by the answer text.
										using (RPCBuffer buf = new RPCBuffer())
										{
											buf.writeStringField(true, _viewModel.userName);
											foreach (var itm in lListaResp)
											{
												//Passa o valor do cprd_etapa_interacao_pergunta e a resposta
												buf.writeIntField(true, itm.CdiPerguntaResetSenha);
												buf.writeStringField(false, itm.Resposta);
											}

											popupRecoveryPassword.closePopup();
											// The command runs after the outer finally has already
											// hidden the indicator, so it shows and hides its own.
											showOrHideFullPageActivityIndicator(true);
											try
											{
												await App.client.ResetPasswordSecurityQuestion(buf);

												// After the answers are accepted, the
												// change-password popup opens for this user.
												DoChangePassword(_viewModel.userName, "SecurityQuestionsOk");
											}
											catch (Exception e)
											{
												e.showException();
												return;
											}
											finally
											{
												showOrHideFullPageActivityIndicator(false);
											}
										}
									})
									};
								});
							}
							else
							{
								popupRecoveryPassword.contentTemplate = new DataTemplate(() =>
								{
									return new BeldaLor.Pages.Password.ForgotPassword(popupRecoveryPassword, addTypes)
									{
										resetPassowrdCommand = new Command(async (pEmailOrPhone) =>
										{
											popupRecoveryPassword.closePopup();
											showOrHideFullPageActivityIndicator(true);
											try
											{
												(ok, message) = await App.client.resetPassword(_viewModel.userName, (string)pEmailOrPhone, _viewModel.tenantName);
												if (ok)
													showOkToast(message);
												else
													message.showException();
											}
											catch (Exception e)
											{
												e.showException();
												return;
											}
											finally
											{
												showOrHideFullPageActivityIndicator(false);
											}

										})
									};
								});
							}
							popupRecoveryPassword.showPopup();
						}
						else
						{
							message.showException();
						}
					}
					catch (Exception e)
					{
						e.showException();
					}
				}
			}
			finally
			{
				showOrHideFullPageActivityIndicator(false);
			}
		}

		private void btServerAddressConfig_Clicked(object pSender, EventArgs pE)
		{
			// Cancels any open fingerprint prompt before leaving for the manual server
			// configuration page.
			_biometricCancellation.Cancel();
			App.setMainPage(new BeldaLor.Pages.Configuration.ServerConfigManual());
		}

		private async Task biometricAuthenticate()
		{
			// No prompt when the biometric type is None. AllowAlternativeAuthentication is false,
			// so the device passcode cannot replace the biometric check.
			if (_biometricService.biometricAuthType != AuthenticationType.None)
			{
				string biometricReasonString = _biometricService.getBiometricDisplayString("Biometric{0}LoginReason");
				AuthenticationRequestConfiguration lAuthenticationConfiguration = new AuthenticationRequestConfiguration(getDisplayString("Identification"), biometricReasonString)
				{
					CancelTitle = getDisplayString("Cancel"),
					AllowAlternativeAuthentication = false
				};
				FingerprintAuthenticationResult lLoginResult = 
					await CrossFingerprint.Current.AuthenticateAsync(lAuthenticationConfiguration, _biometricCancellation.Token);

				if (lLoginResult.Authenticated && lLoginResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
				{
					// Not awaited, since doLogin is async void; a failed or cancelled prompt does
					// nothing.
					doLogin(true);
				}
			}
		}
		
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The language handler lives only while the page is visible, and OnDisappearing
			// removes it.
			TranslationModel.instance.PropertyChanged += onAppLanguageChanged;

			scheduleCheckServer();
			
			if (Device.RuntimePlatform == Device.iOS)
			{
				App.AccessibilityFocus(btConfigServer2);
			}
		}

		protected override void OnDisappearing()
		{
			TranslationModel.instance.PropertyChanged -= onAppLanguageChanged;
			// Cancelling stops any pending retry timer from starting a new server check.
			_cancellationCheckServerTask.Cancel();
			
			base.OnDisappearing();
		}


    }
}
