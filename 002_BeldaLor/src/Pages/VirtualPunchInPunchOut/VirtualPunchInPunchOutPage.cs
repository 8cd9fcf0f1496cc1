/*
 * Runs the virtual punch-in/punch-out screen: it builds an online or offline virtual clock
 * service, shows a ticking clock, a map centred on the user and the recent punch history, and
 * records a punch. internalInitialize picks the service and starts InitVirtualClock without
 * waiting for it. InitVirtualClock initializes the service, loads the history and starts one of
 * two one-second timers. Both timers share _clockTime and stop on the next tick after
 * _isClockCanceled is set. DoPunch sends the punch with or without coordinates and the displayed
 * clock time, refreshes the history, then leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelneRix.RemoteComponents.VirtualClockInClockOut;
using GeoTimeZone;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using BeldaLor.PlatformServices;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.VirtualPunchInPunchOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VirtualPunchInPunchOutPage : ContentPageBase, IRecognitionCamera, IVirtualPunchInOut
    {
        /// <summary>
        /// Holds the time the page was created; it is exposed alongside the other two properties
        /// below, which startClock's timer reads on every tick.
        /// </summary>
        public DateTime DateTimeEnter { get => _dateTimeEnter; set => _dateTimeEnter = value; }
        public bool InBackGround { get => _inBackGround; set => _inBackGround = value; }
        /// <summary>
        /// Seconds added to the clock in one step on the next foreground tick of startClock's
        /// timer, then reset to zero.
        /// </summary>
        public int DiffEnterExitBack { get => _diffEnterExitBack; set => _diffEnterExitBack = value; }

        /// <summary>
        /// Shared application property store read by the configuration getters below and by
        /// InitVirtualClock for the last known map position.
        /// </summary>
        private readonly IDictionary<string, object> AppProperties = Xamarin.Forms.Application.Current.Properties;
        private IVirtualClockInClockOutService _virtualClock;
        private IVirtualPunchNotificationCenter _virtualPunchNotificationCenter;
        private DateTime _clockTime;
        private DateTimeOffset _horarioReal;
        /// <summary>
        /// Starts true so that no timer is treated as running until startClock or startClockTmz
        /// clears it.
        /// </summary>
        private bool _isClockCanceled = true;
        private readonly bool _offline;
        private readonly bool _useSSO;
        private readonly string _userPassword = "";

        private DateTime _dateTimeEnter;
        private int _diffEnterExitBack;
        private bool _inBackGround;

        /// <summary>
        /// Can user punch?
        /// </summary>
        public bool CanPunch
        {
            // For example, with a configured perimeter and no known position this is false even
            // after initialization; without a perimeter only initialization matters.
            get { return (App.UserPosition != null || !HasConfigPerimeter) && _virtualClock?.initialized == true; }
        }

        // retrieve boolean property from current properties
        private bool HasConfigPerimeter
        {
            get
            {
                // A missing key counts as false, so an unconfigured device behaves as having no
                // perimeter.
                return AppProperties.TryGetValue("TemPerimetroConfigurado", out var result) && (bool) result;
            }
        }
        
        private bool UserTemAutorizacaoGpsMobile
        {
            get
            {
                return AppProperties.TryGetValue("UtilizaGpsTmz", out var result) && (bool) result;
            }
        }

        private int TimePunchMessage
        {
            get
            {
                // Converts seconds to milliseconds, e.g. a stored 3 gives 3000; a missing, zero or
                // negative value falls back to 2000.
                if (AppProperties.TryGetValue("tempoMsgMarcacao", out var result) && (int) result > 0)
                {
                    return (int) result * 1000;
                }
                return 2000;
            }
        }

        /// <summary>
        /// Is there any punch in the history?
        /// </summary>
        public bool hasPunch => _virtualClock?.punchHistory?.Count > 0;

        /// <summary>
        /// Keeps the full-page activity indicator up after base initialization; InitVirtualClock
        /// hides it once the clock service is ready.
        /// </summary>
        public VirtualPunchInPunchOutPage(string pServerContext) : base(pServerContext)
        {
            _dateTimeEnter = DateTime.Now;
            canHideActivityIndicatorAfterInitialize = false;
            InitializeComponent();
            closeButtonLayout.IsVisible = false;
        }

        public VirtualPunchInPunchOutPage(bool pOffline, string pUserPassword, bool pUseSSO) : this(String.Empty)
        {
            _offline = pOffline;
            _useSSO = pUseSSO;
            // The password is kept only for the offline service; online it stays empty.
            if (pOffline) _userPassword = pUserPassword;
            // The close button appears only offline and only when no main application page exists.
            closeButtonLayout.IsVisible = pOffline && App.mainApplicationPage == null;
        }

        /// <summary>
        /// Initialize this screen
        /// </summary>
        protected override bool internalInitialize()
        {
            IDictionary<string, object> properties = Xamarin.Forms.Application.Current.Properties;
            if (_offline)
            {
                // Offline punching needs a previously logged-in user id; without one the page does
                // not initialize.
                if (properties.TryGetValue("lastLoginUserId", out var lUserId))
                {
                    // On devices that report automatic date/time support, a disabled automatic
                    // setting blocks offline use because the local clock cannot be relied on.
                    if (App.IsAutoDateTimeAndroid() && !App.IsAutoDateTime())
                    {
                        ScreenUtils.showException(getDisplayString("DateTimeNotSincronized"));
                        return false;
                    }

                    _virtualClock = new VirtualClockInClockOutOffline((int) lUserId, App.database, _userPassword,
                        properties, "dateTimeSync", "dateTimeSyncDif", "initialElapsedRealtime",
                        App.elapsedRealtime, App.IsAutoDateTimeAndroid());

                    DateTime lastClockTime = _virtualClock.lastClockTime;
                    // A last clock time equal to this fixed sentinel date means no synchronization
                    // has stored a time yet, so the page refuses to open.
                    if (lastClockTime.Year == 2000 && lastClockTime.Month == 1 && lastClockTime.Day == 1)
                    {
                        ScreenUtils.showException("NeedSynchronize".getDisplayString());
                        return false;
                    }
                
                }
                else
                    return false;
                
            }
            else
                _virtualClock = new VirtualClockInClockOutRemote(App.client, "", App.database, properties);

            // Not awaited: initialization reports success right away and errors surface later
            // through showException.
            InitVirtualClock();

            return true;
        }

        /// <summary>
        /// Async void, so failures after the first await are reported only through the messages
        /// shown here.
        /// </summary>
        private async void InitVirtualClock()
        {
            (bool result, string msg) = await _virtualClock.initialize(true);
            if (!result)
            {
                ScreenUtils.showException(msg);
            }
            else
            {
                showOrHideFullPageActivityIndicator(false);
                // History loading starts here and is awaited only after the map and clock are set
                // up, so both run at the same time.
                Task<(bool result, string msg)> taskHistorico = _virtualClock.getPunchHistory();
               
                mapEmployeePosition.UiSettings.MyLocationButtonEnabled = true;
                mapEmployeePosition.MyLocationEnabled = true;
                if (App.UserPosition != null)
                {
                    // Centres the map with a 200 m radius on the current position, or else on the
                    // last stored coordinates.
                    mapEmployeePosition.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(App.UserPosition.Latitude, App.UserPosition.Longitude),
                        Distance.FromMeters(200)), true);
                }
                else if (AppProperties.TryGetValue("LastLatitude", out var latitude) && AppProperties.TryGetValue("LastLongitude", out var longitude))
                {
                    mapEmployeePosition.MoveToRegion(
                        MapSpan.FromCenterAndRadius(new Position(double.Parse(latitude.ToString()), double.Parse(longitude.ToString())),
                            Distance.FromMeters(200)), true);
                }

                // Raised after initialization so bindings re-read CanPunch, which depends on the
                // initialized flag.
                OnPropertyChanged("CanPunch");
                
                // The time-zone clock needs coordinates, so without a current position the plain
                // clock is used even when GPS use is allowed.
                if (UserTemAutorizacaoGpsMobile && App.UserPosition != null)
                {
                    startClockTmz();
                }
                else
                {
                    startClock(false);
                }

                (result, msg) = await taskHistorico;
                if (!result)
                    ScreenUtils.showException(msg);
                else
                {
                    // change our list
                    Device.BeginInvokeOnMainThread(
                        () =>
                        {
                            lstLastRecords.ItemsSource =
                                new ObservableCollection<PunchInfo>(_virtualClock.punchHistory);
                            OnPropertyChanged("hasPunch");
                        }
                        );
                }
            }
        }


        protected override void internalFinalize(List<Task> pEndTasks)
        {
            // Stopping first lets the running timer end on its next tick before the service is
            // terminated.
            stopClock();
            lstLastRecords.ItemsSource = null;
            // The terminate task is handed to the caller so the page's teardown can wait for it.
            pEndTasks.Add(_virtualClock.terminate());
        }

        private async void BtnDoPunch_Clicked(object pSender, EventArgs pE)
        {
            // When the service requires a face, the recognition camera is opened instead of
            // punching directly; otherwise the punch has no photo and an empty badge.
            if (_virtualClock.getFace)
                await ScreenUtils.ShowRecognitionCamera(this);
            else
                DoPunch(null, "");
        }

        public async void DoPunch(byte[] pPunchPhoto, string pEmployeeBadge)
        {
            bool PunchOk = false;
            string PunchMessage = "";
            showOrHideFullPageActivityIndicator(true);
            try
            {
                // Coordinates and the photo are sent only when a perimeter is configured and a
                // position is known; otherwise the plain overload is used.
                if (!HasConfigPerimeter || App.UserPosition == null)
                {
                    (PunchOk, PunchMessage) = await _virtualClock.doPunch(UserTemAutorizacaoGpsMobile ? _clockTime : (DateTime?) null, _useSSO);
                }
                else
                {
                    (PunchOk, PunchMessage) = await _virtualClock.doPunch(App.UserPosition.Latitude,
                        App.UserPosition.Longitude, pPunchPhoto, UserTemAutorizacaoGpsMobile ? _clockTime : (DateTime?) null, 
                        _useSSO);
                }

                if (PunchOk)
                {
                    (bool resultTask, _) = await _virtualClock.getPunchHistory();
                    if (resultTask)
                    {
                        // change our list
                        lstLastRecords.ItemsSource =
                            new ObservableCollection<PunchInfo>(_virtualClock.punchHistory);
                        OnPropertyChanged("hasPunch");
                    }
                }
            }
            finally
            {
                // Runs even if the punch throws, so the indicator never stays on.
                showOrHideFullPageActivityIndicator(false);
            }

            if (PunchOk)
            {
                // if it was online, pop it off the stack to return. if not, we're offline and thus the stack is different... we want to go back to login
                if (!_offline)
                {
                    await App.getNavigationPage().PopAsync();
                    // The toast is shown after popping so it appears over the previous page; the
                    // rating dialog opens when the toast ends.
                    ScreenUtils.showOkToast(PunchMessage, TimePunchMessage, async () =>
                    {
                        await App.showAppRatingDialog();
                    });
                }
                else
                {
                    // Offline, the login page replaces the whole main page rather than popping the
                    // stack.
                    App.setMainPage(new UserLogin());
                    ScreenUtils.showOkToast(PunchMessage, TimePunchMessage, null);
                }
            }
            else
            {
                ScreenUtils.showException(PunchMessage);
            }
        }

        private void stopClock()
        {
            _isClockCanceled = true;
            // The timer can still fire once more before it sees the flag, and that tick also
            // writes "00:00".
            lblTime.Text = "00:00";
        }

        private void startClockTmz()
        {
            var tmzInfo =
                TimeZoneInfo.FindSystemTimeZoneById(TimeZoneLookup.GetTimeZone(App.UserPosition.Latitude, App.UserPosition.Longitude).Result);
            // The service time is treated as UTC; for example, 12:00 in a zone three hours behind
            // UTC is shown as 09:00.
            var mobileDateTimeToUtc = DateTime.SpecifyKind(_virtualClock.lastClockTime, DateTimeKind.Unspecified);
            _horarioReal = TimeZoneInfo.ConvertTimeFromUtc(mobileDateTimeToUtc, tmzInfo);
            // The converted time already includes any daylight saving offset and is shown and
            // sent with the punch as is.
            _clockTime = _horarioReal.DateTime;

            lblTime.Text = _clockTime.ToString("HH:mm");
            _isClockCanceled = false;
            // Unlike startClock, this timer keeps adding one second per tick whether or not the
            // app is in the background.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                if (_isClockCanceled)
                {
                    Device.BeginInvokeOnMainThread(() => lblTime.Text = "00:00");
                    return false;
                }
                _clockTime = _clockTime.AddSeconds(1);
                Device.BeginInvokeOnMainThread(() => lblTime.Text = _clockTime.ToString("HH:mm"));
                return true;
            });
        }

        private void startClock(bool pReSync)
        {
            // Starts from the service's last clock time without any time-zone conversion.
            _clockTime = _virtualClock.lastClockTime;
            lblTime.Text = _clockTime.ToString("HH:mm");
            _isClockCanceled = false;
            _virtualPunchNotificationCenter =
                DependencyService.Get<IVirtualPunchNotificationCenter>();
            // Hands this page to the platform notification center, which is then given access to
            // the three public properties.
            _virtualPunchNotificationCenter.VirtualPunchInPunchOutPageWithoutMap = this;

            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                if (_isClockCanceled)
                {
                    Device.BeginInvokeOnMainThread(() => lblTime.Text = "00:00");
                    return false;
                }

                // While in the background the clock does not advance; on return, a pending
                // DiffEnterExitBack value makes up the gap.
                if (!_inBackGround)
                {
                    if (_diffEnterExitBack > 0)
                    {
                        // For example, a value of 120 moves the clock forward two minutes on this
                        // tick instead of one second, then is cleared.
                        _clockTime = _clockTime.AddSeconds(_diffEnterExitBack);
                        _diffEnterExitBack = 0;
                    }
                    else
                    {
                        _clockTime = _clockTime.AddSeconds(1);
                    }
                    Device.BeginInvokeOnMainThread(() => lblTime.Text = _clockTime.ToString("HH:mm"));
                }
                // Returning true keeps the timer alive even in the background; only cancellation
                // ends it.
                return true;
            });
        }

        void btnCloseTapped(object sender, System.EventArgs e)
        {
            // Replaces the main page with login, mirroring the offline path after a successful
            // punch.
            App.setMainPage(new UserLogin());
        }
    }
}
