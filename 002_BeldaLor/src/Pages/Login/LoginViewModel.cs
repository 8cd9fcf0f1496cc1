/*
 * Backs the login page: holds user name, password, tenant, language and server-status values, and
 * derives from them flags for showing the credential fields, password recovery, the language combo
 * and the login button. When the server is reachable the flags read the live App.client; otherwise
 * they read values stored in Application.Current.Properties. Derived flags have no setters, so the
 * properties they depend on re-announce them: serverAvailable raises three of them,
 * ForceLoginCredential raises showPasswordRecovery, and changes to availableLanguages raise
 * languagesComboVisible.
 */
using PelneRix.Client;

namespace BeldaLor.Pages.Login
{
    using PelneRix.Utils;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Forms;
    public class LoginViewModel : BaseViewModel
    {
        private string _userName = "";
        private string _userPassword = "";
        private string _tenantName = "";
        private CydaNiaSpecs _selectedLanguage;
        /// <summary>
        /// Get-only, so callers fill it with Add or Clear rather than replacing it, and the
        /// CollectionChanged hook set in the constructor keeps firing.
        /// </summary>
        public ObservableCollection<CydaNiaSpecs> availableLanguages { get; } = new ObservableCollection<CydaNiaSpecs>();
        private string _selectedLanguageName = "";
        private string _loginButtonText = "";
        private string _lastUserLogged = "";
        private string _serverStatus = "";
        private bool _serverAvailable = true;
        private bool _queryingServer = false;
        private bool _ForceLoginCredential;
        private bool _EnableUserLoginChange;

        private bool _LblOfflineIsVisible
        {
            get; set;
        }

        /// <summary>
        /// Unlike the setProperty-based properties, this setter raises the notification on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool LblOfflineIsVisible
        {
            get { return _LblOfflineIsVisible; }
            set
            {
                _LblOfflineIsVisible = value;
                notifyPropertyChanged("LblOfflineIsVisible");

            }
        }
        public LoginViewModel()
        {
            // languagesComboVisible is computed from Count, so this handler is what makes the view
            // re-read it when languages are added or removed.
            this.availableLanguages.CollectionChanged += (sender, e) =>
            {
                this.notifyPropertyChanged("languagesComboVisible");
            };
        }
        public string userName
        {
            get { return _userName; }
            set
            {
                this.setProperty(ref _userName, value, "userName");
            }
        }
        public string userPassword
        {
            get
            {
                return _userPassword;
            }
            set { this.setProperty(ref _userPassword, value, "userPassword"); }
        }
        public string tenantName
        {
            get { return _tenantName; }
            set { this.setProperty(ref _tenantName, value, "tenantName"); }
        }
        public bool showCredentialFields
        {
            get
            {
                // Credentials are shown only for native or Active Directory login; an SSO mode hides
                // the user name and password fields.
                var appAccessModeDefined = new List<AuthenticationMode>() { AuthenticationMode.amNative, AuthenticationMode.amActiveDirectory };
                // Offline, the mode comes from the stored "appShowCredentialFields" value,
                // converted to an int and cast to AuthenticationMode; that key must already be
                // stored for this branch to work.
                if (!this.serverAvailable)
                {
                    return appAccessModeDefined.Contains((AuthenticationMode)Convert.ToInt32(Xamarin.Forms.Application.Current.Properties["appShowCredentialFields"]));
                }
                return appAccessModeDefined.Contains(App.client.authenticationMode);
            }
        }
        public string idpUrl
        {
            get { return App.client.idpUrl; }
        }

        /// <summary>
        /// Always false, so the view never offers to save credentials.
        /// </summary>
        public bool saveCredentials { get { return false; } }

        public CydaNiaSpecs selectedLanguage
        {
            get { return this._selectedLanguage; }
            set
            {
                this._selectedLanguage = value;
                // A null selection is stored and announced, but App.currentCultureInfo keeps the
                // previous culture.
                if (value != null)
                    App.currentCultureInfo = value.cultureInfo;
                this.notifyPropertyChanged("selectedLanguage");
            }
        }
        public string selectedLanguageName
        {
            get { return this._selectedLanguageName; }
            set { this.setProperty(ref _selectedLanguageName, value, "selectedLanguageName"); }
        }
        public string loginButtonText
        {
            get { return this._loginButtonText; }
            set { this.setProperty(ref _loginButtonText, value, "loginButtonText"); }
        }
        public string lastUserLogged
        {
            get { return this._lastUserLogged; }
            set { this.setProperty(ref _lastUserLogged, value, "lastUserLogged"); }
        }
        public bool languagesComboVisible
        {
            // Needs at least two entries: with a single language there is nothing to choose, so
            // the combo stays hidden.
            get { return this.availableLanguages.Count > 1; }
        }
        public string serverStatus
        {
            get { return this._serverStatus; }
            set { this.setProperty(ref _serverStatus, value, "serverStatus"); }
        }
        public bool queryingServer
        {
            get { return this._queryingServer; }
            set { this.setProperty(ref _queryingServer, value, "queryingServer"); }
        }
        public bool serverAvailable
        {
            get { return this._serverAvailable; }
            set
            {
                this.setProperty(ref _serverAvailable, value, "serverAvailable");
                // These three flags all read serverAvailable, so they are raised here to switch
                // the page between the online and offline sources.
                this.notifyPropertyChanged("showCredentialFields");
                this.notifyPropertyChanged("showPasswordRecovery");
                this.notifyPropertyChanged("showLoginButton");
            }
        }
        public bool showPasswordRecovery
        {
            get
            {
                // When credentials are hidden and not forced, recovery follows the stored mode, so
                // it appears only if that mode is native login.
                if (!showCredentialFields && !_ForceLoginCredential)
                {
                    // Worked case: credentials hidden, not forced, and the stored mode is amNative
                    // gives true; any other stored mode gives false.
                    return ((AuthenticationMode)Convert.ToInt32(Xamarin.Forms.Application.Current.Properties["appShowCredentialFields"])).Equals(AuthenticationMode.amNative);
                }

                // This client flag shows recovery regardless of the authentication mode.
                if (App.client.ShowForgetPassword)
                {
                    return true;
                }

                return App.client.authenticationMode.Equals(AuthenticationMode.amNative);

            }
        }
        public bool ForceLoginCredential
        {
            get { return _ForceLoginCredential; }
            set
            {
                _ForceLoginCredential = value;
                notifyPropertyChanged("ForceLoginCredential");
                // showPasswordRecovery reads _ForceLoginCredential in its first check, so it is
                // re-announced whenever the force flag changes.
                notifyPropertyChanged("showPasswordRecovery");
            }
        }
        public bool EnableUserLoginChange
        {
            get { return _EnableUserLoginChange; }
            set
            {
                _EnableUserLoginChange = value;
                notifyPropertyChanged("EnableUserLoginChange");
            }
        }
        public string copyrightText
        {
            get { return ((App)Application.Current).copyrightInfo; }
        }
        public bool showLoginButton
        {
            get
            {
                // With connectivity and a reachable server the button is always shown. Otherwise
                // all three checks must pass, evaluated left to right and stopping at the first
                // false one. "hasAccess3321" is read only when the first two pass, and it counts
                // only if the stored object equals a boxed true, so a string such as "True" fails.
                if (hasInternet && serverAvailable)
                    return true;
                else
                    return App.GetMarcaPonto() && App.GetTemAcessoDispositivo() && Xamarin.Forms.Application.Current.Properties["hasAccess3321"].Equals(true);
            }
        }
    }
}
