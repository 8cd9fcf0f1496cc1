/*
 * Shows a grouped list of personal-data fields and lets the user send a change request for them.
 * After the base class calls internalInitialize, initializeAsync initializes PersonalDataService,
 * builds one field model per header record, and puts the service into insert state. It then ties
 * every field to the current record and calls configureForm, which enables sending and shows the
 * first group through adddorm. The send button's style follows sendRequestEnabled, and closing the
 * page asks for confirmation while that flag is set. internalFinalize unsubscribes the back
 * handler and hands the service's terminate task back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.CustomUIComponents.Bars;
using PelneRix.Utils;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using BeldaLor.Helpers;
using PelneRix.Buffer;
using Rg.Plugins.Popup.Services;
using PelneRix.RemoteComponents.PersonalData;
using BeldaLor.CustomUIComponents.Provider;

namespace BeldaLor.Pages.PersonalData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalInfoUpdate : ContentPageBase
    {
        #region generic objects
        /// <summary>
        /// Created only after a successful initialization, from the provider that
        /// PersonalDataService exposes.
        /// </summary>
        private ApProvider _apProvider;
        protected ApProviderFieldGenerator _providerFieldGenerator;

        /// <summary>
        /// _providerFields holds every field model built from the header info, while
        /// _visibleProviderFields is the bound subset that adddorm fills one group at a time.
        /// </summary>
        protected List<ApProviderFieldModel> _providerFields = new List<ApProviderFieldModel>();
        protected ObservableCollection<ApProviderFieldModel> _visibleProviderFields = new ObservableCollection<ApProviderFieldModel>();
        #endregion

        #region custom interface
        public IPersonalDataService PersonalDataService { get; }
        #endregion

        #region business
        /// <summary>
        /// Counts adddorm calls, so after a call _periodAdded - 1 is the groupId of the fields just
        /// added.
        /// </summary>
        private int _periodAdded;
        private double _remainingDays;
        private bool _serverHasBalanceDetailsImpl = true;
        /// <summary>
        /// Clearing this flag also turns sendRequestEnabled on, but setting it to true leaves
        /// sendRequestEnabled unchanged.
        /// </summary>
        public bool serverHasBalanceDetailsImpl 
        { 
            get => _serverHasBalanceDetailsImpl;
            set 
            { 
                _serverHasBalanceDetailsImpl = value;

                if(!_serverHasBalanceDetailsImpl) 
                {
                    sendRequestEnabled = true;
                }
            } 
        }

        public double remainingDays
        {
            get => _remainingDays;
            set { _remainingDays = value; OnPropertyChanged(nameof(remainingDays)); }
        }

        private readonly PersonalInfoViewModel _viewModel;

        private int _waitingApprovsCount;
        public int waitingApprovsCount 
        { 
            get => _waitingApprovsCount;
            set => _waitingApprovsCount = value;
        }

        private bool _sendRequestEnabled;
        /// <summary>
        /// The setter also raises a change for sendRequestStyle, so a button bound to that style is
        /// restyled whenever sending is enabled or disabled.
        /// </summary>
        public bool sendRequestEnabled
        {
            get => _sendRequestEnabled;
            set 
            {
                _sendRequestEnabled = value;
                OnPropertyChanged(nameof(sendRequestEnabled));
                OnPropertyChanged(nameof(sendRequestStyle));
            }
        }
        #endregion

        #region screen layout properties
        public bool useCentralWaitingForApproval { get; set; } = true;
        /// <summary>
        /// The bottom margin comes from the application resource "nonListViewBottomHeight", and the
        /// cast fails if that resource is not a double.
        /// </summary>
        public Thickness safeBottomMargin { get; } = new Thickness(
            left: 0,
            top: 0,
            right: 0,
            bottom: (double)Xamarin.Forms.Application.Current.Resources["nonListViewBottomHeight"]);
        #endregion

        /// <summary>
        /// Forwards the current client's employee data to the main constructor.
        /// </summary>
        public PersonalInfoUpdate() : this(
            App.client.employeeId,
            App.client.userFullName,
            App.client.jobTitle,
            App.client.userImage,
            App.client.personalDataQuery)
        {

        }
        public PersonalInfoUpdate(int pEmplyeeId, string pEmployeeName, string pEmployeeJobTitle,
            byte[] pEmployePicture, int pQuetyId) : base("")
        {
            InitializeComponent();

            _viewModel = new PersonalInfoViewModel();

            PersonalDataService = new PersonalDataService(
                pClient: App.client,
                pEmployeeId: App.client.employeeId);

            // Data shaping plus grouping by groupName places items added later to the bound
            // collection under their group headers without rebuilding the list.
            lstPersonalInfosupdate.DataSource.LiveDataUpdateMode = LiveDataUpdateMode.AllowDataShaping;
            lstPersonalInfosupdate.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "groupName"
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only the top safe-area inset is kept as page padding, so the page clears the status
            // bar while its sides and bottom reach the screen edges.
            Thickness insets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
            insets.Left = 0;
            insets.Bottom = 0;
            insets.Right = 0;
            this.Padding = insets;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press, so the page pops only through
            // doOnPageClose and its confirmation.
            doOnPageClose();

            return true;
        }

        private void scrollToEnd()
        {
            Device.BeginInvokeOnMainThread(() => 
            { 
                // The target row is the visible field count plus the number of periods added plus
                // one, so 5 visible fields after one period scroll to row 7.
                lstPersonalInfosupdate.LayoutManager.ScrollToRowIndex(_visibleProviderFields.Count + _periodAdded + 1, Syncfusion.ListView.XForms.ScrollToPosition.End, true);
            });
        }

        private async void doOnPageClose()
        {
            // Defaults to true so the page pops at once when nothing is pending.
            bool b = true;

            // configureForm always enables sending, so after a successful initialization this
            // prompt appears on every close.
            if(sendRequestEnabled) 
            {
                b = await ScreenUtils.showConfirmationDialog(("ConfirmCloseUnsentChanges").getValueFromResource(), "Yes".getValueFromResource(), "No".getValueFromResource());
            }

            if(b)
            {
                await App.getNavigationPage().PopAsync(true);
            }
        }
        private void navBarBackButtonTapped(object pSender, EventArgs pE)
        {
            doOnPageClose();
        }

        private void adddorm(bool pFromClick)
        {
            if (pFromClick) { showOrHideFullPageActivityIndicator(true); }

            try
            {
                // The first call raises the counter from 0 to 1 and adds the visible fields of
                // group 0, and a later click adds group 1.
                ++_periodAdded;

                lstPersonalInfosupdate.DataSource.Refresh();
                // BeginInit and EndInit batch the additions so the list shapes and groups them
                // once.
                lstPersonalInfosupdate.DataSource.BeginInit();

                foreach (var d in _providerFields)
                {
                    if (d.isVisible && d.groupId == _periodAdded - 1)
                        _visibleProviderFields.Add(d);
                }
                lstPersonalInfosupdate.DataSource.EndInit();

                // Only a user click marks the form as changed and scrolls to the new rows, while
                // the initial call from configureForm does neither.
                if (pFromClick)
                {
                    sendRequestEnabled = true;
                    scrollToEnd();
                }
            }
            finally
            { 
                if (pFromClick) { showOrHideFullPageActivityIndicator(false); }
            }
        }

        private async void initializeAsync()
        {
            (bool, string) initializeResult = await PersonalDataService.initialize().ConfigureAwait(true);
            bool wasSuccessful = initializeResult.Item1;
            string message = initializeResult.Item2;

            if (wasSuccessful)
            {
                _apProvider = new ApProvider();
                _apProvider.provider = PersonalDataService.provider;
                _providerFieldGenerator = new ApProviderFieldGenerator(_apProvider);

                // The list is bound to the still-empty visible collection, and adddorm fills it
                // later.
                lstPersonalInfosupdate.ItemsSource = _visibleProviderFields;

                foreach (var vRecord in PersonalDataService.getHeaderInfo())
                {
                    _providerFields.Add(_providerFieldGenerator.getApProviderFieldInstance(vRecord));
                }

                // repaint runs after startInsertState, so each field gets its recordOwner from
                // getCurrentRecord while the service is in insert state.
                PersonalDataService.startInsertState();

                repaint();

                configureForm();

                showOrHideFullPageActivityIndicator(false);
            }
            else
            {
                // internalInitialize asked the base class not to hide the activity indicator, so
                // it is hidden here after the error is shown.
                ScreenUtils.showException(message);
                // The base class was told not to hide the indicator, so both branches hide it
                // after initialization.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        private void configureForm()
        {
            serverHasBalanceDetailsImpl = false;

            adddorm(false);
        }

        protected override bool internalInitialize()
        {
            // internalInitialize returns true right away while initializeAsync runs on, and the
            // indicator stays up until that method hides it.
            canHideActivityIndicatorAfterInitialize = false;
            PersonalDataService.workflowFormId = 0;
            initializeAsync();

            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            customNavBar.backButtonTapped -= new EventHandler(navBarBackButtonTapped);
            // The terminate task is added to pEndTasks rather than awaited here, which leaves
            // waiting for it to the caller.
            pEndTasks.Add(PersonalDataService.terminate());
        }
        public Style sendRequestStyle
        {
            get
            {
                return (sendRequestEnabled ? (Style)this.Resources["DefaultButtonEnabled"] : (Style)this.Resources["DefaultButtonDisabled"]);
            }
        }
        void repaint()
        {
            foreach (ApProviderFieldModel vProviderField in _providerFields)
            {
                vProviderField.recordOwner = PersonalDataService.getCurrentRecord();
            }
        }

        private async void btnSendClicked(Object pSender, EventArgs pE)
        {
            // Nothing is sent unless the user confirms the alert.
            if (await DisplayAlert(getDisplayString("YourRequestWillBeSend"), getDisplayString("DoYouWantContinue"), getDisplayString("Ok"), getDisplayString("Cancel")))
            {
                showOrHideFullPageActivityIndicator(true);

                try
                {
                    var retValue = await PersonalDataService.sendRequest();

                    if (retValue.Item1)
                    {
                        // The page is popped right after the toast call, and the rating dialog
                        // runs from the toast's callback.
                        ScreenUtils.showOkToast(getDisplayString("VacationRequestSent"), 2000, async () =>
                        {
                            await App.showAppRatingDialog();
                        });
                        await App.getNavigationPage().PopAsync();
                    }
                    else
                    {
                        ScreenUtils.showException(retValue.Item2);
                    }
                }
                finally
                {
                    // The indicator is hidden even if sendRequest throws, and on success it is
                    // hidden after the pop finishes.
                    showOrHideFullPageActivityIndicator(false);
                }
            }
        }
    }
}
