/*
 * Drives a page for editing a vacation request that is split into periods, each period shown as a
 * group of form fields in a grouped Syncfusion list. After internalInitialize parses the workflow
 * form id, initializeAsync starts the remote service, builds a field for each header entry into
 * _providerFields and shows one or more periods. Only fields of groups 0 to _periodAdded - 1 are
 * copied into _visibleProviderFields, which is the list's source. Removing a period records its
 * keys, shifts later periods' statuses and field values up by one, then drops the last group.
 * Per-period statuses in statusPeriods decide which fields are locked and, through sumStatusTypes,
 * whether add and remove are enabled; sendRequestEnabled marks unsent edits that closing or
 * changing the reference period must confirm.
 */
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.CustomUIComponents.Provider;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PelneRix.RemoteComponents.VacationRequest;
using PelneRix.Utils;
using Device = Xamarin.Forms.Device;
using VisualElement = Xamarin.Forms.VisualElement;
using PelneRix.Buffer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BeldaLor.Pages.Vacations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacationRequest : ContentPageBase
    {
        /// <summary>
        /// Created in the constructor for the current client's employee id; its statusPeriods list
        /// is indexed by zero-based period group and is read and rewritten throughout the page.
        /// </summary>
        public IVacationRequestService vacationRequestService { get; }

        /// <summary>
        /// Wraps the service's provider and is built in initializeAsync only after the service
        /// reports success.
        /// </summary>
        private ApProvider _apProvider;
        /// <summary>
        /// Turns each header entry from the service into a field model; it is null until
        /// initializeAsync succeeds.
        /// </summary>
        protected ApProviderFieldGenerator _providerFieldGenerator;

        /// <summary>
        /// Number of periods currently shown; period groups 0 to _periodAdded - 1 are visible, so
        /// adding shows group _periodAdded and removing drops group _periodAdded - 1.
        /// </summary>
        private int _periodAdded;

        /// <summary>
        /// Defaults to true and is overwritten from the service once current period info loads;
        /// while true, any waiting-approval period replaces the remaining-days text.
        /// </summary>
        public bool useCentralWaitingForApproval { get; set; } = true;

        private double _remainingDays;

        /// <summary>
        /// Id of the selected rest period; zero or less means none, as usePeriodRestId shows.
        /// </summary>
        private int _periodRestId;
        public int periodRestId
        {
            get
            {
                return _periodRestId;
            }
            set
            {
                // Only the derived usePeriodRestId is announced, so bindings on periodRestId
                // itself are not refreshed by this setter.
                this._periodRestId = value;
                this.OnPropertyChanged("usePeriodRestId");
            }
        }

        /// <summary>
        /// Accessibility text for the remove button, picked by platform: off iOS an enabled button
        /// gets the help text and a disabled one the label text; on iOS a disabled button gets the
        /// deactivated text instead.
        /// </summary>
        public string vacationRemovePeriodHelpText
        {
            get
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    if (removeEnabled)
                    {
                        return Translation.getValueFromResource("SemanticHelpButton");
                    }
                    return Translation.getValueFromResource("SemanticLabelButton");
                }

                if (!removeEnabled)
                {
                    return Translation.getValueFromResource("SemanticButtonDeactivated");
                }
                return Translation.getValueFromResource("SemanticHelpButton");
            }
        }

        /// <summary>
        /// Same platform rule as vacationRemovePeriodHelpText, driven by addEnabled.
        /// </summary>
        public string vacationAddPeriodHelpText
        {
            get
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    if (addEnabled)
                    {
                        return Translation.getValueFromResource("SemanticHelpButton");
                    }
                    return Translation.getValueFromResource("SemanticLabelButton");
                }

                if (!addEnabled)
                {
                    return Translation.getValueFromResource("SemanticButtonDeactivated");
                }
                return Translation.getValueFromResource("SemanticHelpButton");
            }
        }

        public bool usePeriodRestId
        {
            get
            {
                return periodRestId > 0;
            }
        }

        /// <summary>
        /// Starts true and is switched off when the server answers with the specific error code
        /// checked in loadBalanceDetails and configurePeriodsInfo.
        /// </summary>
        private bool _serverHasBalanceDetailsImpl = true;
        public bool serverHasBalanceDetailsImpl
        {
            get
            {
                return _serverHasBalanceDetailsImpl;
            }
            set
            {
                _serverHasBalanceDetailsImpl = value;

                // Only switching off has side effects: the balance layout is hidden and sending is
                // enabled at once, since edits can no longer be tracked against server balance
                // details; setting true again does not show the layout.
                if (!_serverHasBalanceDetailsImpl)
                {
                    this.layBalanceDetails.IsVisible = this._serverHasBalanceDetailsImpl;
                    sendRequestEnabled = true;
                }
            }
        }

        /// <summary>
        /// Bottom margin equal to the app resource "nonListViewBottomHeight"; the 'new' modifier
        /// hides the base member of the same name.
        /// </summary>
        public new Thickness safeBottomMargin { get; } = new Thickness(0, 0, 0, (double)Xamarin.Forms.Application.Current.Resources["nonListViewBottomHeight"]);

        public double remainingDays
        {
            get
            {
                return this._remainingDays;
            }
            set
            {
                this._remainingDays = value;
                // Every assignment starts a fresh, unawaited balance details load, so the popup's
                // list is refreshed whenever the balance changes.
                this.loadBalanceDetails();
                this.OnPropertyChanged("remainingDaysText");
                this.OnPropertyChanged("remainingDays");
            }
        }

        public string remainingDaysText
        {
            get
            {
                // With balance details, central approval and at least one waiting period, the
                // waiting-for-approval text replaces the day count; otherwise the count is
                // formatted into the localized template.
                if (serverHasBalanceDetailsImpl && useCentralWaitingForApproval && waitingApprovsCount > 0)
                {
                    return LocalizationExtension.getDisplayString("WaitingForApproval");
                }
                else
                {
                    return String.Format(LocalizationExtension.getDisplayString("VacationDaysLeft"), remainingDays);
                }
            }
        }

        /// <summary>
        /// Whether the last shown period may be removed; computed in sumStatusTypes from that
        /// period's status.
        /// </summary>
        private bool _lastPeriodEnabled = true;
        public bool lastPeriodEnabled
        {
            get
            {
                return this._lastPeriodEnabled;
            }
            set
            {
                // removeStyle and removeEnabled derive from this value, so both are announced on
                // every set.
                this._lastPeriodEnabled = value;
                this.OnPropertyChanged("removeStyle");
                this.OnPropertyChanged("removeEnabled");
            }
        }

        /// <summary>
        /// Count of shown periods that are pending schedule, scheduled or auto scheduled; removal
        /// needs more than one of them when no unknown period exists.
        /// </summary>
        private int _scheduleCount;
        public int scheduleCount
        {
            get
            {
                return this._scheduleCount;
            }
            set
            {
                this._scheduleCount = value;
                this.OnPropertyChanged("removeStyle");
                this.OnPropertyChanged("removeEnabled");
            }
        }

        /// <summary>
        /// Count of shown periods with unknown status; any such period allows removal regardless of
        /// scheduleCount.
        /// </summary>
        private int _unknownStatusCount;
        public int unknownStatusCount
        {
            get
            {
                return this._unknownStatusCount;
            }
            set
            {
                this._unknownStatusCount = value;
                this.OnPropertyChanged("removeStyle");
                this.OnPropertyChanged("removeEnabled");
            }
        }

        /// <summary>
        /// Count of shown periods waiting for approval; only remainingDaysText depends on it.
        /// </summary>
        private int _waitingApprovsCount;
        public int waitingApprovsCount
        {
            get
            {
                return this._waitingApprovsCount;
            }
            set
            {
                this._waitingApprovsCount = value;
                this.OnPropertyChanged("remainingDaysText");
            }
        }

        /// <summary>
        /// Every field of every period, in service order, whether shown or not; removal swaps
        /// values between these models by index.
        /// </summary>
        protected List<ApProviderFieldModel> _providerFields = new List<ApProviderFieldModel>();
        /// <summary>
        /// The list's items source; holds only the fields of shown periods, in the order they were
        /// added.
        /// </summary>
        protected ObservableCollection<ApProviderFieldModel> _visibleProviderFields = new ObservableCollection<ApProviderFieldModel>();

        /// <summary>
        /// Shared with the balance details popup, which reads lstBalanceDaysInfo as filled by
        /// loadBalanceDetails.
        /// </summary>
        private readonly VacationRequestViewModel _viewModel;

        private string _periodReferenceText = "";
        public string periodReferenceText
        {
            get
            {
                return this._periodReferenceText;
            }
            set
            {
                this._periodReferenceText = value;
                this.OnPropertyChanged("periodReferenceText");
            }
        }

        /// <summary>
        /// True while there are edits not yet sent; closing the page or changing the reference
        /// period asks for confirmation in that case.
        /// </summary>
        private bool _sendRequestEnabled;
        /// <summary>
        /// Comma-separated key values collected from removed periods, for example "15, 22" after
        /// two removals.
        /// </summary>
        private string _removedPks = "";

        public bool sendRequestEnabled
        {
            get
            {
                return _sendRequestEnabled;
            }
            set
            {
                _sendRequestEnabled = value;
                this.OnPropertyChanged("sendRequestEnabled");
                this.OnPropertyChanged("sendRequestStyle");
            }
        }

        /// <summary>
        /// Live data shaping lets the list regroup as fields are added to or removed from the bound
        /// collection, and fields are grouped by their groupName.
        /// </summary>
        public VacationRequest(string pServerContext) : base(pServerContext)
        {
            InitializeComponent();
            _viewModel = new VacationRequestViewModel();
            vacationRequestService = new VacationRequestRemote(App.client, App.client.employeeId);
            this.lstVacationFields.DataSource.LiveDataUpdateMode = LiveDataUpdateMode.AllowDataShaping;
            this.lstVacationFields.DataSource.GroupDescriptors.Add(new GroupDescriptor() { PropertyName = "groupName" });
        }

        /// <summary>
        /// Applies only the top iOS safe-area inset as page padding, zeroing left, bottom and
        /// right; the bottom is handled by safeBottomMargin.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            var insets = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            insets.Left = 0;
            insets.Bottom = 0;
            insets.Right = 0;
            this.Padding = insets;
        }

        /// <summary>
        /// Returning true stops the system from popping the page itself; doOnPageClose pops it
        /// after any needed confirmation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            doOnPageClose();
            return true;
        }

        /// <summary>
        /// Runs on the main thread because list layout must be touched there; the target row is the
        /// visible field count plus _periodAdded plus one, so 6 fields over 2 periods scroll to row
        /// 9.
        /// </summary>
        private void scrollToEnd()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.lstVacationFields.LayoutManager.ScrollToRowIndex(
                    this._visibleProviderFields.Count + _periodAdded + 1,
                    Syncfusion.ListView.XForms.ScrollToPosition.End,
                    true);
            });
        }

        /// <summary>
        /// Removal from a period's own button follows the same count gate as removeEnabled's status
        /// part.
        /// </summary>
        private void itemRemoveTapped(object pSender, EventArgs pE)
        {
            if (unknownStatusCount > 0 || scheduleCount > 1)
            {
                // The tap parameter carries the period's dssPeriod text, which getIdxPeriod maps
                // back to its status index.
                string pk = (pE as TappedEventArgs).Parameter as string;
                int idx = getIdxPeriod(pk, vacationRequestService.statusPeriods);

                // Periods waiting for approval, taken or of unknown status are left in place by
                // this handler.
                if (idx >= 0 &&
                    (vacationRequestService.statusPeriods[idx].status == VacationPeriodStatus.vpsPendingSchedule ||
                     vacationRequestService.statusPeriods[idx].status == VacationPeriodStatus.vpsScheduled ||
                     vacationRequestService.statusPeriods[idx].status == VacationPeriodStatus.vpsPendingSchedule))
                {
                    this.removeVacationPeriod(idx);
                }
            }
        }

        /// <summary>
        /// Shows balance details in a popup sized to 95% of the main page that slides in from the
        /// right; the content page is built on demand and bound to the shared view model.
        /// </summary>
        private void layBalanceDaysTapped(object pSender, EventArgs pE)
        {
            Popup popup = new Popup(pSender)
            {
                WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width * 0.95,
                HeightRequest = Xamarin.Forms.Application.Current.MainPage.Height * 0.95,
                animationDuration = 300,
                animationType = PopupAnimationType.patSlideFromRight
            };

            popup.contentTemplate = new DataTemplate(() =>
            {
                VacationRequestBalanceDetails changePage = new VacationRequestBalanceDetails(popup);
                changePage.initialize(_viewModel);

                return changePage;
            });

            popup.showPopup();
        }
        
        /// <summary>
        /// async void because it is called from event handlers; without unsent changes the page is
        /// popped straight away.
        /// </summary>
        private async void doOnPageClose()
        {
            bool close = true;

            if (sendRequestEnabled)
            {
                close = await ScreenUtils.showConfirmationDialog(
                    Translation.getValueFromResource("ConfirmCloseUnsentChanges"),
                    Translation.getValueFromResource("Yes"),
                    Translation.getValueFromResource("No"));
            }

            if (close)
            {
                await (App.getNavigationPage()).PopAsync(true);
            }
        }

        private void navBarBackButtonTapped(object pSender, EventArgs pE)
        {
            doOnPageClose();
        }

        /// <summary>
        /// Shows the next period by copying its visible fields into the list; only a user tap shows
        /// the busy indicator, recounts statuses, marks the request as changed and scrolls to the
        /// new fields.
        /// </summary>
        private void addVacationPeriod(bool pFromClick)
        {
            // Returns without change once the count exceeds qtyMaxPeriods; addEnabled uses the
            // matching <= test, so the button state and this guard agree.
            if (this._periodAdded > vacationRequestService.qtyMaxPeriods)
            {
                return;
            }

            if (pFromClick)
            {
                this.showOrHideFullPageActivityIndicator(true);
            }
            try
            {

                // Incremented first, so the fields shown below belong to zero-based group
                // _periodAdded - 1; the first call shows group 0.
                this._periodAdded++;

                // Refresh followed by BeginInit and EndInit batches the additions into one list
                // update.
                this.lstVacationFields.DataSource.Refresh();
                this.lstVacationFields.DataSource.BeginInit();

                foreach (ApProviderFieldModel field in _providerFields)
                {
                    // An exact groupId match is used here, unlike the offset-aware isSameGroup
                    // used on removal.
                    if (field.isVisible && field.groupId == this._periodAdded - 1)
                    {
                        this.configureField(field);

                        _visibleProviderFields.Add(field);

                        // Each shown field grows the list by 85 units, the row height used by
                        // every other height calculation on the page.
                        this.lstVacationFields.HeightRequest = this.lstVacationFields.HeightRequest + 85;
                    }
                }

                this.lstVacationFields.DataSource.EndInit();
                this.notifyAddAndRemoveVisibility();

                if (pFromClick)
                {
                    this.sumStatusTypes();
                    sendRequestEnabled = true;
                    scrollToEnd();
                }
            }
            finally
            {
                if (pFromClick)
                {
                    this.showOrHideFullPageActivityIndicator(false);
                }
            }
        }

        /// <summary>
        /// Locks or unlocks a field from its period's status and hooks its value changes; nothing
        /// is done while statusPeriods is empty.
        /// </summary>
        private void configureField(ApProviderFieldModel field)
        {
            if (this.vacationRequestService.statusPeriods.Count > 0)
            {
                if (field.groupId < this.vacationRequestService.statusPeriods.Count)
                {
                    StatusPeriod sp = this.vacationRequestService.statusPeriods[field.groupId];

                    // A field that is already read-only stays locked whatever its status, so this
                    // branch never unlocks it; waiting-approval and taken periods lock the field
                    // at half opacity.
                    if (field.readOnly ||
                        sp.status == VacationPeriodStatus.vpsWaitingApproval ||
                        sp.status == VacationPeriodStatus.vpsTaken)
                    {
                        field.readOnly = true;
                        field.opacity = 0.5;
                    }
                    else
                    {
                        field.readOnly = false;
                        field.opacity = 1.0;
                    }
                }

                // Any later value change on a non-object field marks the request as changed, so
                // send becomes available after the user edits a field.
                field.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
                {
                    if ("fieldValue".Equals(e.PropertyName))
                    {
                        ApProviderFieldModel changedField = sender as ApProviderFieldModel;

                        if (changedField != null && changedField.dataType != RPCFieldType.dtObject)
                        {
                            // A group with no status entry has no status that locks it.
                            StatusPeriod sp = changedField.groupId < this.vacationRequestService.statusPeriods.Count ? this.vacationRequestService.statusPeriods[changedField.groupId] : null;

                            if (sp == null || (sp.status != VacationPeriodStatus.vpsWaitingApproval &&
                                sp.status != VacationPeriodStatus.vpsTaken))
                            {
                                sendRequestEnabled = true;
                            }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Used by the remove button, which always takes the last shown period.
        /// </summary>
        private void removeVacationPeriod()
        {
            removeVacationPeriod(this._periodAdded - 1);
        }

        /// <summary>
        /// Order matters: keys are collected before values are shifted, statuses shift before
        /// fields are reconfigured, values of the removed group are moved to the last group, and
        /// only then is the last group dropped and cleared.
        /// </summary>
        private void removeVacationPeriod(int groupIdxToRemove)
        {
            if (groupIdxToRemove < 0)
            {
                return;
            }

            this.showOrHideFullPageActivityIndicator(true);
            try
            {
                // Index into _providerFields, not into the visible collection; -1 skips the data
                // changes but the buttons, counts, send state and scroll are still refreshed.
                Int32 startFieldIdx = findFirstFieldIdxByGroup(groupIdxToRemove);

                if (startFieldIdx >= 0)
                {
                    // Runs before moveGroupFieldsToTheLast so the keys read are those of the
                    // period being removed; their fields are zeroed, and the zeros then travel to
                    // the last group with the rest of its values.
                    this.addPkToRemovedList(startFieldIdx);
                    this.lstVacationFields.DataSource.Refresh();
                    this.lstVacationFields.DataSource.BeginInit();
                    this.updatePeriodStatus(groupIdxToRemove);
                    // Example with periods 0, 1 and 2 holding A, B and C when removing 0: after
                    // the shifts groups hold B, C and A, so dropping the last group removes A.
                    this.moveGroupFieldsToTheLast(startFieldIdx);
                    this.removeLastGroupFields();
                    this.lstVacationFields.DataSource.EndInit();
                }

                this.notifyAddAndRemoveVisibility();
                this.sumStatusTypes();
                sendRequestEnabled = true;
                scrollToEnd();
            }
            finally
            {
                this.showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Resets a field so it starts empty if its group is shown again; lookup fields also lose
        /// their displayed description.
        /// </summary>
        private void clearField(ApProviderFieldModel field)
        {
            if (field != null)
            {
                field.fieldValue = null;
                if (field is ApLookupApProviderFieldModel)
                {
                    ((ApLookupApProviderFieldModel)field).lookupDescription = null;
                }
            }
        }

        /// <summary>
        /// Walks the visible collection from its end and removes fields while they belong to group
        /// _periodAdded - 1, shrinking the list by 85 per field, then clears the removed models and
        /// reduces the period count.
        /// </summary>
        private void removeLastGroupFields()
        {
            List<ApProviderFieldModel> _removedFields = new List<ApProviderFieldModel>();
            Int32 idx = this._visibleProviderFields.Count - 1;
            Int32 groupNumberToRemove = this._periodAdded - 1;

            // Stops at the first field of another group, so it relies on the last group's fields
            // being at the end of the collection, as addVacationPeriod appends them.
            while (idx >= 0 && isSameGroup(this._visibleProviderFields[idx].groupId, groupNumberToRemove))
            {
                _removedFields.Add(_visibleProviderFields[idx]);
                this._visibleProviderFields.RemoveAt(idx);

                idx--;

                this.lstVacationFields.HeightRequest = this.lstVacationFields.HeightRequest - 85;
            }

            // Clearing after removal leaves the models empty for the next time that group is
            // added.
            foreach (ApProviderFieldModel field in _removedFields)
            {
                clearField(field);
            }

            this._periodAdded--;
        }

        /// <summary>
        /// Ids below 200000 are shifted by 200000 before comparing, so group 3 and group 200003
        /// count as the same group; ids already at or above 200000 are compared as they are.
        /// </summary>
        private bool isSameGroup(int groupIdA, int groupIdB)
        {
            if (groupIdA < 200000)
            {
                groupIdA = groupIdA + 200000;
            }

            if (groupIdB < 200000)
            {
                groupIdB = groupIdB + 200000;
            }

            return groupIdA == groupIdB;
        }

        /// <summary>
        /// Returns the first index in _providerFields whose group matches, or -1 when the group has
        /// no fields.
        /// </summary>
        private Int32 findFirstFieldIdxByGroup(int pGroupNumber)
        {
            for (Int32 i = 0; i < this._providerFields.Count; i++)
            {
                if (isSameGroup(this._providerFields[i].groupId, pGroupNumber))
                {
                    return i;
                }
            }

            return -1;
        }

        //pStatusIndexToRemove: referencia do grupo (e não do field)
        private void updatePeriodStatus(Int32 pStatusIndexToRemove)
        {
            // Works on the service's own list, so status changes here are seen by every later
            // lookup of statusPeriods.
            List<StatusPeriod> _status = vacationRequestService.statusPeriods;

            // Each later status moves up one slot, for example [Taken, Scheduled, Unknown] with
            // index 1 removed becomes [Taken, Unknown, PendingSchedule]; an out-of-range index
            // changes nothing.
            if (pStatusIndexToRemove >= 0 && pStatusIndexToRemove < _status.Count)
            {
                for (Int32 i = pStatusIndexToRemove + 1; i < _status.Count; i++)
                {
                    _status[i - 1].status = _status[i].status;
                    _status[i - 1].dssStatus = _status[i].dssStatus;
                }

                //coloca o ultimo a ficar livre
                _status[_status.Count - 1].status = VacationPeriodStatus.vpsPendingSchedule;
                // The freed last slot becomes pending schedule with the service's matching status
                // text.
                _status[_status.Count - 1].dssStatus = vacationRequestService.pendingScheduleStatusDss;
            }

            // Shown fields are reconfigured so read-only state follows the shifted statuses.
            foreach (ApProviderFieldModel field in _visibleProviderFields)
            {
                configureField(field);
            }
        }

        /// <summary>
        /// Moves the removed group's values toward the last shown group by swapping each field with
        /// its same-named counterpart in the next group, stopping when the last group is reached.
        /// </summary>
        private void moveGroupFieldsToTheLast(Int32 pStartFieldIdx)
        {
            Int32 groupNumberToRemove = _periodAdded - 1;

            // Assumes fields are ordered by group, so swapping group g with g + 1 in turn carries
            // the values down one group at a time.
            for (Int32 i = pStartFieldIdx; i < _providerFields.Count; i++)
            {
                if (isSameGroup(_providerFields[i].groupId, groupNumberToRemove))
                {
                    break;
                }

                string fieldName = _providerFields[i].name;
                // Counterparts are found by base name, so a field with no counterpart in the next
                // group keeps its value.
                Int32 nextGroupIdxField = findFieldIndexByGroupIdAndName(_providerFields[i].groupId + 1, fieldName);

                if (nextGroupIdxField >= 0)
                {
                    swapFields(i, nextGroupIdxField);
                }
            }
        }

        /// <summary>
        /// Collects key values from the group that starts at pStartFieldIdx, stopping at the first
        /// field of another group.
        /// </summary>
        private void addPkToRemovedList(Int32 pStartFieldIdx)
        {
            Int32 groupNumberToRemove = _providerFields[pStartFieldIdx].groupId;

            for (Int32 i = pStartFieldIdx; i < _providerFields.Count; i++)
            {
                if (!isSameGroup(_providerFields[i].groupId, groupNumberToRemove))
                {
                    break;
                }

                if (_providerFields[i].id == 92650 || //controle.controlpk
                    _providerFields[i].id == 5670)//periodo.rw_periodpk
                {
                    // A missing value counts as 0 and is skipped; a positive key is appended and
                    // zeroed so it is recorded only once.
                    if ((Int32)(_providerFields[i].fieldValue ?? 0) > 0)
                    {
                        _removedPks = _removedPks + ((_removedPks != "") ? ", " : "") + _providerFields[i].fieldValue;
                        _providerFields[i].fieldValue = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Removes trailing digits from a name, so "start12" gives "start" and a name made only of
        /// digits gives "".
        /// </summary>
        private String getBaseLiteralField(string pFieldName)
        {
            string baseFieldName = pFieldName;

            while (baseFieldName.Length > 0 &&
                   baseFieldName[baseFieldName.Length - 1] >= '0' &&
                   baseFieldName[baseFieldName.Length - 1] <= '9')
            {
                baseFieldName = baseFieldName.Remove(baseFieldName.Length - 1, 1);
            }

            return baseFieldName;
        }

        /// <summary>
        /// Finds a field of the given group whose name equals pName or shares its base name, so
        /// "start1" in group 0 matches "start2" in group 1; the first match wins and -1 means none.
        /// </summary>
        private Int32 findFieldIndexByGroupIdAndName(Int32 pGroupNumber, string pName)
        {
            string baseFieldName = getBaseLiteralField(pName);

            for (Int32 i = 0; i < this._providerFields.Count; i++)
            {
                if (isSameGroup(this._providerFields[i].groupId, pGroupNumber))
                {
                    if (_providerFields[i].name.Equals(pName) ||
                        getBaseLiteralField(_providerFields[i].name).Equals(baseFieldName))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Swaps the values of two fields, and their lookup descriptions when both are lookups;
        /// equal or out-of-range indices are ignored.
        /// </summary>
        private void swapFields(Int32 pFieldIdxGroupA, Int32 pFieldIdxGroupB)
        {

            if (pFieldIdxGroupA != pFieldIdxGroupB && pFieldIdxGroupA >= 0 && pFieldIdxGroupA < _providerFields.Count && pFieldIdxGroupB >= 0 && pFieldIdxGroupB < _providerFields.Count)
            {
                object val = _providerFields[pFieldIdxGroupA].fieldValue;

                _providerFields[pFieldIdxGroupA].fieldValue = _providerFields[pFieldIdxGroupB].fieldValue;
                _providerFields[pFieldIdxGroupB].fieldValue = val;

                if (_providerFields[pFieldIdxGroupA] is ApLookupApProviderFieldModel)
                {
                    if (_providerFields[pFieldIdxGroupB] is ApLookupApProviderFieldModel)
                    {
                        string comp = ((ApLookupApProviderFieldModel)_providerFields[pFieldIdxGroupA]).lookupDescription;

                        ((ApLookupApProviderFieldModel)_providerFields[pFieldIdxGroupA]).lookupDescription =
                            ((ApLookupApProviderFieldModel)_providerFields[pFieldIdxGroupB]).lookupDescription;

                        ((ApLookupApProviderFieldModel)_providerFields[pFieldIdxGroupB]).lookupDescription = comp;
                    }
                }
            }
        }

        /// <summary>
        /// async void started by internalInitialize; it also hides the busy indicator that
        /// initialization keeps visible, on success and on failure.
        /// </summary>
        private async void initializeAsync()
        {
            // ConfigureAwait(true) keeps the rest on the UI context, which the list and property
            // updates below need.
            var (success, msg) = await vacationRequestService.initialize().ConfigureAwait(true);

            if (success)
            {
                _apProvider = new ApProvider() { providerService = vacationRequestService.provider };
                _providerFieldGenerator = new ApProviderFieldGenerator(_apProvider);

                // Bound before any period is added, so the list follows every later change to the
                // visible collection.
                lstVacationFields.ItemsSource = _visibleProviderFields;

                // The remainingDays setter also starts the balance details load.
                remainingDays = vacationRequestService.getInitialBalance();
                periodRestId = vacationRequestService.periodRest;

                // Each header entry becomes a field model whose read-only flag comes from the
                // entry's "providerHeaderReadOnly" value.
                foreach (var field in vacationRequestService.getHeaderInfo())
                {
                    _providerFields.Add(_providerFieldGenerator.getApProviderFieldInstance(field));
                    _providerFields[_providerFields.Count - 1].readOnly = field["providerHeaderReadOnly"].asBoolean;
                }

                // Puts the service into insert state before periods are added.
                vacationRequestService.startInsertState();

                // Every field, shown or hidden, gets the service's current record as owner.
                repaint();

                // Adds periods without the click path, so statuses are not recounted and send
                // stays as it is.
                await configurePeriodsInfo();

                periodReferenceText = serverHasBalanceDetailsImpl ? vacationRequestService.periodReferenceDesc : vacationRequestService.getInitialRestPeriod();

                this.showOrHideFullPageActivityIndicator(false);

                // Replaces the height built up while adding periods: 85 per visible field plus
                // 225, so 6 fields give 735.
                this.lstVacationFields.HeightRequest = this._visibleProviderFields.Count * 85 + 225;
            }
            else
            {
                ScreenUtils.showException(msg);
                this.showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Fills the shared view model with label and value pairs from the service; the specific
        /// error code disables balance details instead of being shown, and other errors are shown.
        /// </summary>
        private async void loadBalanceDetails()
        {
            if (serverHasBalanceDetailsImpl)
            {
                var (success, msg) = await vacationRequestService.loadBalanceDetailsList();

                if (!success)
                {
                    if (msg.Contains("ApA-000977"))
                    {
                        serverHasBalanceDetailsImpl = false;
                    }
                    else
                    {
                        ScreenUtils.showException(msg);
                    }
                }
                else
                {
                    // The list is cleared first so repeated loads do not stack old entries.
                    _viewModel.lstBalanceDaysInfo.Clear();
                    foreach (var item in vacationRequestService.balanceDaysInfo)
                    {
                        _viewModel.lstBalanceDaysInfo.Add(new BalanceItemDetail(item.label, item.value));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the initial periods: exactly one without balance details, otherwise qtyPeriodsInUse
        /// periods, or one when that is zero.
        /// </summary>
        private async Task configurePeriodsInfo()
        {
            // Without balance details the server is not asked for period info.
            if (!serverHasBalanceDetailsImpl)
            {
                addVacationPeriod(false);
                return;
            }

            var (success, msg) = await vacationRequestService.getCurrentPeriodInfo().ConfigureAwait(true);

            if (!success)
            {
                // The specific error code turns balance details off and falls back to one period;
                // any other error is shown and no period is added.
                if (msg.Contains("ApA-000977"))
                {
                    serverHasBalanceDetailsImpl = false;
                    addVacationPeriod(false);
                }
                else
                {
                    ScreenUtils.showException(msg);
                }
            }
            else
            {
                useCentralWaitingForApproval = vacationRequestService.useCentralWaitingForApproval;

                // A count of zero still shows one period so the user has fields to fill in.
                if (vacationRequestService.qtyPeriodsInUse == 0)
                {
                    addVacationPeriod(false);
                }
                else
                {
                    for (int i = 0; i < vacationRequestService.qtyPeriodsInUse; i++)
                    {
                        addVacationPeriod(false);
                    }
                }
            }
        }

        /// <summary>
        /// The page parameter must parse as an integer workflow form id; otherwise an error is
        /// shown and false is returned.
        /// </summary>
        protected override bool internalInitialize()
        {
            // Keeps the busy indicator up after this returns, since initializeAsync is still
            // running and hides it when done.
            canHideActivityIndicatorAfterInitialize = false;

            if (int.TryParse(parameter?.ToString(), out int idWorkFlowForm))
            {
                vacationRequestService.workflowFormId = idWorkFlowForm;
            }
            else
            {
                ScreenUtils.showException(Translation.getValueFromResource("VacationWorkflowIdError", parameter));
                return false;
            }

            // Not awaited, so this returns true while the service is still loading.
            this.initializeAsync();

            return true;
        }

        /// <summary>
        /// Detaches the back button handler and hands the service's termination task to the caller
        /// to await.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            this.customNavBar.backButtonTapped -= navBarBackButtonTapped;

            // The task is only collected here; the caller decides when to await it.
            pEndTasks.Add(this.vacationRequestService.terminate());
        }

        private void addTapped(object pSender, EventArgs pE)
        {
            this.addVacationPeriod(true);
        }

        private void removeTapped(object pSender, EventArgs pE)
        {
            this.removeVacationPeriod();
        }

        /// <summary>
        /// False before the service exists; otherwise true while _periodAdded is at most
        /// qtyMaxPeriods, the same limit addVacationPeriod checks.
        /// </summary>
        public Boolean addEnabled
        {
            get
            {
                if (this.vacationRequestService == null)
                {
                    return false;
                }
                else
                {
                    return this._periodAdded <= vacationRequestService.qtyMaxPeriods;
                }
            }
        }

        /// <summary>
        /// Needs more than one shown period and an editable last period, and then either no balance
        /// details, an unknown-status period, or more than one scheduled period.
        /// </summary>
        public Boolean removeEnabled
        {
            get
            {
                // With periods [Scheduled, Scheduled] both shown and balance details on,
                // scheduleCount is 2 and removal is allowed; with one scheduled and one waiting it
                // is not.
                return this._periodAdded > 1 && lastPeriodEnabled && ((!serverHasBalanceDetailsImpl ||
                       unknownStatusCount > 0 ||
                       scheduleCount > 1));
            }
        }

        /// <summary>
        /// Button styles come from the page's resources under EnabledButton and DisabledButton.
        /// </summary>
        public Style addStyle
        {
            get
            {
                return addEnabled ? (Style)base.Resources["EnabledButton"] : (Style)base.Resources["DisabledButton"];
            }
        }

        public Style removeStyle
        {
            get
            {
                return removeEnabled ? (Style)base.Resources["EnabledButton"] : (Style)base.Resources["DisabledButton"];
            }
        }

        /// <summary>
        /// Uses the DefaultButtonEnabled and DefaultButtonDisabled resources; raised by the
        /// sendRequestEnabled setter.
        /// </summary>
        public Style sendRequestStyle
        {
            get
            {
                return sendRequestEnabled ? (Style)base.Resources["DefaultButtonEnabled"] : (Style)base.Resources["DefaultButtonDisabled"];
            }
        }

        /// <summary>
        /// These properties have no setters of their own, so bindings learn of changes only through
        /// these notifications after the period count changes.
        /// </summary>
        private void notifyAddAndRemoveVisibility()
        {
            this.OnPropertyChanged("addEnabled");
            this.OnPropertyChanged("removeEnabled");
            this.OnPropertyChanged("addStyle");
            this.OnPropertyChanged("removeStyle");
            this.OnPropertyChanged("vacationRemovePeriodHelpText");
            this.OnPropertyChanged("vacationAddPeriodHelpText");
        }

        /// <summary>
        /// Counts statuses of the shown periods only and derives whether the last one may be
        /// removed; the property setters then refresh the dependent bindings.
        /// </summary>
        public void sumStatusTypes()
        {
            Int32 countWaitingApprov = 0;
            Int32 countApprovAndScheduled = 0;
            Int32 countUnknown = 0;

            var idx = 0;

            if (vacationRequestService != null)
            {
                // Statuses beyond _periodAdded belong to periods not shown and are not counted.
                foreach (var sp in this.vacationRequestService.statusPeriods)
                {
                    // With _periodAdded of 2 and four statuses, only the first two are counted.
                    if (idx >= this._periodAdded)
                    {
                        break;
                    }

                    switch (sp.status)
                    {
                        case VacationPeriodStatus.vpsWaitingApproval:
                            countWaitingApprov++;
                            break;
                        case VacationPeriodStatus.vpsPendingSchedule:
                        case VacationPeriodStatus.vpsScheduled:
                        case VacationPeriodStatus.vpsScheduledAuto:
                            countApprovAndScheduled++;
                            break;
                        case VacationPeriodStatus.vpsUnknown:
                            countUnknown++;
                            break;
                        default:
                            break;
                    }

                    idx++;
                }
            }

            // Reads as no balance details, or else the last shown period has a status entry that
            // is neither taken nor waiting for approval; with 3 periods shown and only 2 statuses
            // it is false.
            lastPeriodEnabled = !serverHasBalanceDetailsImpl ||
                                    _periodAdded > 0 && _periodAdded <= this.vacationRequestService.statusPeriods.Count &&
                                    vacationRequestService.statusPeriods[_periodAdded - 1].status != VacationPeriodStatus.vpsTaken &&
                                    vacationRequestService.statusPeriods[_periodAdded - 1].status != VacationPeriodStatus.vpsWaitingApproval;

            // Each setter raises its own change notifications, so the counts are written after
            // lastPeriodEnabled has its new value.
            scheduleCount = countApprovAndScheduled;
            waitingApprovsCount = countWaitingApprov;
            unknownStatusCount = countUnknown;
        }

        /// <summary>
        /// Points every field at the service's current record; it runs again after the reference
        /// period changes because the service may then hold a different record.
        /// </summary>
        private void repaint()
        {
            foreach (ApProviderFieldModel field in _providerFields)
            {
                field.recordOwner = this.vacationRequestService.getCurrentRecord();
            }
        }

        /// <summary>
        /// Clears each visible field's value before emptying the collection so the models start
        /// empty when shown again.
        /// </summary>
        private void clearVisibleProviderFields()
        {
            foreach (ApProviderFieldModel field in this._visibleProviderFields)
            {
                this.clearField(field);
            }
            this._visibleProviderFields.Clear();
        }

        /// <summary>
        /// Lets the user pick another reference period through a lookup; with unsent changes the
        /// user must confirm first, because the chosen period rebuilds all shown periods.
        /// </summary>
        private async void periodReferenceTapped(object pSender, EventArgs pE)
        {
            bool change = true;

            if (sendRequestEnabled)
            {
                change = await ScreenUtils.showConfirmationDialog(
                    Translation.getValueFromResource("ConfirmChangePeriod"),
                    Translation.getValueFromResource("Yes"),
                    Translation.getValueFromResource("No"));
            }

            if (change)
            {
                // The value-changed handler is attached before the lookup opens so the selection
                // is never missed.
                ApLookup apLookupForPeriods = new ApLookup();

                apLookupForPeriods.apLookupValueChanged += async (object sender, ApLookupValueChangedEventArgs e) =>
                {
                    // The period count is reset and the visible fields cleared before periods are
                    // rebuilt for the new rest period.
                    _periodAdded = 0;

                    this.clearVisibleProviderFields();

                    periodRestId = e.lookupValue.id;

                    showOrHideFullPageActivityIndicator(true);
                    try
                    {
                        // The service switches periods first, so the balance, period info and
                        // reference text below are read for the new period.
                        await vacationRequestService.setRestPeriod(periodRestId).ConfigureAwait(true);
                        this.repaint();

                        remainingDays = vacationRequestService.getInitialBalance();

                        await configurePeriodsInfo();

                        vacationRequestService.startInsertState();

                        periodReferenceText = serverHasBalanceDetailsImpl ? vacationRequestService.periodReferenceDesc : e.lookupValue.description;

                        this.repaint();

                        // With balance details a freshly loaded period has no unsent edits, so
                        // send is turned off; without them, the send state is left as it is.
                        if (serverHasBalanceDetailsImpl)
                        {
                            sendRequestEnabled = false;
                        }
                    }
                    finally
                    {
                        showOrHideFullPageActivityIndicator(false);
                    }
                };

                // The lookup is configured from each lookup field in group 100001 and opened once
                // per such field.
                foreach (var field in _providerFields)
                {
                    if (field.groupId == 100001)
                    {
                        ApLookupApProviderFieldModel lInst = field as ApLookupApProviderFieldModel;
                        if (lInst != null)
                        {
                            apLookupForPeriods.serverClass = lInst.lookupName;
                            apLookupForPeriods.lookupTitle = Translation.getValueFromResource("ChoosePeriod");
                            apLookupForPeriods.openLookup(pSender);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by dssPeriod text; returns the first matching index, or -1 when no period
        /// matches.
        /// </summary>
        public int getIdxPeriod(string pDssPeriod, List<StatusPeriod> statusPeriods)
        {
            for (int i = 0; i < statusPeriods.Count; i++)
            {
                if (statusPeriods[i].dssPeriod.Equals(pDssPeriod))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Joins the integer values of all statuses with ", ", so two periods whose statuses cast
        /// to 2 and 0 give "2, 0"; an empty list gives "".
        /// </summary>
        private String buildStrPeriodStatus()
        {
            String ret = "";

            foreach (StatusPeriod sp in vacationRequestService.statusPeriods)
            {
                ret = ret + ((ret != "") ? ", " : "") + ((Int32)sp.status);
            }

            return ret;
        }
    }
}
