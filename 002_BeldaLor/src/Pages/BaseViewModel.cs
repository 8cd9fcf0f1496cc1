/*
 * Base for view models. It raises property changes through ObservableObject.setProperty and keeps
 * an initialized flag. It tracks internet access through the static Connectivity event: the
 * constructor subscribes, initialize re-subscribes, and finalize unsubscribes. While subscribed,
 * each network change updates hasInternet and is passed on to networkConnectionChanged listeners.
 */
using System;
using System.Threading.Tasks;

using PelneRix;
using PelneRix.Models;
using Xamarin.Essentials;
using BeldaLor.Helpers;

namespace BeldaLor.Pages
{
    public abstract class BaseViewModel : ObservableObject
    {
        #region Data
        
        private bool _isBusy;
        private bool _initialized = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Returns the two localized labels, Personal first by default. When the teamMenusByDefault
        /// preference is true they are swapped, so YourTeam comes first.
        /// </summary>
        public string[] buildObjectTypes()
        {

            string lBackValue = string.Empty;
            string[] lOptions = new string[]{ LocalizationExtension.getDisplayString("Personal"), LocalizationExtension.getDisplayString("YourTeam") };
            if(Xamarin.Essentials.Preferences.Get("teamMenusByDefault", false))
            {
                lBackValue = lOptions[0];
                lOptions[0] = lOptions[1];
                lOptions[1] = lBackValue;
            }
            return lOptions;
        }

        public BaseViewModel()
        {
            // Handler stays subscribed to the static event, so the instance stays referenced until
            // finalize is called.
            Connectivity.ConnectivityChanged += this.connectivityChanged;
        }

        public BaseViewModel(string pServerContext) : this()
        {
            this.serverContext = pServerContext;
        }

        #endregion

        /// <summary>
        /// Set once from the network state at construction, then kept current by
        /// connectivityChanged.
        /// </summary>
        public bool hasInternet { get; private set; } = Connectivity.NetworkAccess == NetworkAccess.Internet || Connectivity.NetworkAccess == NetworkAccess.ConstrainedInternet;

        public bool isBusy { get => _isBusy; set => this.setProperty(ref _isBusy, value); }

        public bool initialized { get => _initialized; set => this.setProperty(ref _initialized, value); }

        public string serverContext { get; set; } = "";

        #region Events

        public event EventHandler<Xamarin.Essentials.ConnectivityChangedEventArgs> networkConnectionChanged;
        public virtual Task<bool> initialize()
        {
            // Removing first matters because the constructor already subscribed; adding alone
            // would run the handler twice per change.
            Connectivity.ConnectivityChanged -= this.connectivityChanged;
            Connectivity.ConnectivityChanged += this.connectivityChanged;
            return Task.Run(() => { return this.initialized = true; });
        }

        public virtual Task finalize()
        {
            Connectivity.ConnectivityChanged -= this.connectivityChanged;
            return Task.Run(() => { return this.initialized = false; });
        }

        private void connectivityChanged(object pSender, ConnectivityChangedEventArgs pE)
        {
            // Internet and constrained internet both count as online; every other access level
            // sets false.
            this.hasInternet = pE.NetworkAccess == NetworkAccess.Internet || pE.NetworkAccess == NetworkAccess.ConstrainedInternet;
            this.notifyPropertyChanged("hasInternet");
            this.networkConnectionChanged?.Invoke(this, pE);
        }

        #endregion

        public int currentViewIndex { get { return (int)App.client.currentView; } }

        /// <summary>
        /// Always 0, whatever the client's current view.
        /// </summary>
        public int newCurrentViewIndex { get { return 0; } }
    }
}
