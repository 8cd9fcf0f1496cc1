/*
 * View model for the server configuration screen, holding the server address, tenant name and
 * flags for the screen's state. Each of those properties writes its backing field through
 * setProperty from the base class. The kiosk-mode values are plain auto-properties that do not
 * call setProperty. KioskModeNotActive has no backing field and is computed from KioskModeActive
 * on every read.
 */
using Xamarin.Forms;

using PelneRix.RemoteComponents;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using PelneRix.Buffer;
using BeldaLor.Helpers;

namespace BeldaLor.Pages.Configuration
{
    public class ServerConfigViewModel : BaseViewModel
    {
        #region --Attributes--
        /// <summary>
        /// Text fields start as empty strings, not null.
        /// </summary>
        private string _serverAddress = "";
        private string _tenantName = "";
        private bool _showTenantConfig = false;
        private string _nextStepButtonText = "";
        /// <summary>
        /// firstConnect is the only flag that starts true.
        /// </summary>
        private bool _firstConnect = true;
        private bool _showClearSettingsButton = false;
        #endregion

        #region --Properties- -
        public string serverAddress
        {
            get { return _serverAddress; }
            set { this.setProperty<string>(ref _serverAddress, value); }
        }
                
        public string tenantName
        {
            get { return _tenantName; }
            set { this.setProperty<string>(ref _tenantName, value); }
        }

        public bool showTenantConfig
        {
            get { return _showTenantConfig; }
            set { this.setProperty<bool>(ref _showTenantConfig, value); }
        }

        public string nextStepButtonText
        {
            get { return _nextStepButtonText; }
            set { this.setProperty<string>(ref _nextStepButtonText, value); }
        }

        public bool firstConnect
        {
            get { return _firstConnect; }
            set { this.setProperty<bool>(ref _firstConnect, value); }
        }

        public bool showClearSettingsButton
        {
            get { return _showClearSettingsButton; }
            set { this.setProperty<bool>(ref _showClearSettingsButton, value); }
        }

        /// <summary>
        /// Unlike the properties above, these kiosk-mode properties store values without calling
        /// setProperty.
        /// </summary>
        public string KioskModeDeviceId { get; set; }

        public string KioskModeUser { get; set; }

        public string KioskModePassword { get; set; }

        public bool KioskModeActive { get; set; }

        /// <summary>
        /// Read-only inverse of KioskModeActive, e.g. false while kiosk mode is active.
        /// </summary>
        public bool KioskModeNotActive
        {
          get { return !KioskModeActive; }
        }
        #endregion
    }
}
