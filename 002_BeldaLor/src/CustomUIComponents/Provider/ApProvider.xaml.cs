/*
 * A Xamarin.Forms view that shows the current record of a provider service as a scrollable list of
 * editable fields, and handles navigation, insert, update, delete, save and refresh by calling
 * that service. initialize must run first: it creates or uses the service, passes parameters,
 * loads the first record, builds one field model per header row, and binds the visible subset to
 * the list. Header rows, field models and the record cursor are shared state; _providerFields is
 * indexed in header order, and repaint points every field at the service's current record. Edits
 * are bracketed by beginEdit/endEdit so isEditing observers can react, and long server calls raise
 * OnShowOrHideFullPageActivityIndicator around themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.ApProvider;
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApProvider : ContentView
    {
        /// <summary>
        /// When false, initialize skips getFirstRecord and the fields are bound without loading a
        /// record first.
        /// </summary>
        public bool LoadFirstRecord { get; set; } = true;

        public event ProviderFieldValueChanged fieldValueChanged;
        public IApProviderService providerService { get; set; }
        public IApProviderService provider { get; set; }
        /// <summary>
        /// Set only by beginEdit/endEdit and exposed through isEditing, so consumers can tell a
        /// programmatic change from a user edit.
        /// </summary>
        internal bool internalEditing { get; private set; }
        public List<ApProviderFieldModel> ProviderFields => _providerFields;
        /// <summary>
        /// One model per header row, in header order; updateVisibleFields indexes this list with
        /// the header cursor's recNo, so positions must match the header rows.
        /// </summary>
        protected List<ApProviderFieldModel> _providerFields = new List<ApProviderFieldModel>();
        /// <summary>
        /// The list control's ItemsSource, assigned once by doLateBind; being observable, later
        /// Clear/Add calls reach the list without rebinding.
        /// </summary>
        protected ObservableCollection<ApProviderFieldModel> _visibleProviderFields = new ObservableCollection<ApProviderFieldModel>();

        /// <summary>
        /// Kept so popupClosing can read the selection from the lookup opened by
        /// btnReadFlexGridHandle.
        /// </summary>
        private ApLookupList _searchgrid;

        protected ApProviderFieldGenerator _providerFieldGenerator = null;

        protected bool _initialized;

        /// <summary>
        /// Set on the first scroll after initialize hooks forceRedraw, and not reset in this class,
        /// so the page-height nudge runs at most once per instance.
        /// </summary>
        private bool _up;

        /// <summary>
        /// Created lazily on first use, with this control passed as the generator's owner.
        /// </summary>
        protected ApProviderFieldGenerator providerFieldGenerator
        {
            get
            {
                if (_providerFieldGenerator == null)
                    _providerFieldGenerator = new ApProviderFieldGenerator(this);
                return _providerFieldGenerator;
            }
        }

        public static readonly BindableProperty serverClassProperty = BindableProperty.Create(nameof(serverClass), typeof(string), typeof(ApProvider), "", BindingMode.TwoWay);
        public string serverClass { get => (string)GetValue(serverClassProperty); set => SetValue(serverClassProperty, value); }

        public static readonly BindableProperty serverContextProperty = BindableProperty.Create(nameof(serverContext), typeof(string), typeof(ApProvider), "", BindingMode.TwoWay);
        public string serverContext { get => (string)GetValue(serverContextProperty); set => SetValue(serverContextProperty, value); }

        public static readonly BindableProperty navbarVisibleProperty = BindableProperty.Create(nameof(navbarVisible), typeof(bool), typeof(ApProvider), true, BindingMode.TwoWay);
        /// <summary>
        /// Changing this also raises a change for safeBottomHeight, which is derived from it.
        /// </summary>
        public bool navbarVisible
        {
            get => (bool)GetValue(navbarVisibleProperty);
            set
            { SetValue(navbarVisibleProperty, value); OnPropertyChanged(nameof(navbarVisible)); OnPropertyChanged(nameof(safeBottomHeight)); }
        }

        public static readonly BindableProperty lastOnPageProperty = BindableProperty.Create(nameof(lastOnPage), typeof(bool), typeof(ApProvider), true, BindingMode.TwoWay);
        /// <summary>
        /// Like navbarVisible, the setter also notifies safeBottomHeight so bound layouts recompute
        /// the bottom gap.
        /// </summary>
        public bool lastOnPage
        {
            get => (bool)GetValue(lastOnPageProperty);
            set
            { SetValue(lastOnPageProperty, value); OnPropertyChanged(nameof(lastOnPage)); OnPropertyChanged(nameof(safeBottomHeight)); }
        }
        public static readonly BindableProperty isReadOnlyProperty = BindableProperty.Create(nameof(isReadOnly), typeof(bool), typeof(ApProvider), false, BindingMode.TwoWay);
        public bool isReadOnly
        {
            // Read-only if either the bindable flag is set or the service reports canChangeData as
            // false; with no service only the flag counts.
            get => (bool)GetValue(isReadOnlyProperty) || (providerService?.canChangeData == false);
            set 
            { 
                SetValue(isReadOnlyProperty, value); 
                OnPropertyChanged(nameof(isReadOnly)); 
            }
        }

        public static readonly BindableProperty isEditingProperty = BindableProperty.Create(nameof(isEditing), typeof(bool), typeof(ApProvider), false, BindingMode.OneWay);
        /// <summary>
        /// The bindable property is not written; the value comes from internalEditing, and
        /// beginEdit/endEdit raise the change notification by name.
        /// </summary>
        public bool isEditing => internalEditing;

        public static readonly BindableProperty footerSizeProperty = BindableProperty.Create(nameof(footerSize), typeof(double), typeof(ApProvider), 0.0d, BindingMode.TwoWay);
        public double footerSize
        {
            get => (double)GetValue(footerSizeProperty);
            set => SetValue(footerSizeProperty, value);
        }

        public static readonly BindableProperty enableGroupsProperty = BindableProperty.Create(nameof(enableGroups), typeof(bool), typeof(ApProvider), false, BindingMode.TwoWay);
        public bool enableGroups
        {
            get => (bool)GetValue(enableGroupsProperty);
            set => SetValue(enableGroupsProperty, value);
        }

        /// <summary>
        /// True only after initialize finished building fields and, for a remote service, the
        /// service itself reports initialized; a non-remote service counts as initialized.
        /// </summary>
        public bool initialized => (_initialized ? ((providerService as IRemoteBaseComponentService)?.initialized ?? true) : false);

        public double safeBottomHeight
        {
            get
            {
                // The reserved navbar height from application resources applies only when the
                // control is last on the page and the navbar shows; for example lastOnPage true
                // with navbarVisible false gives 5.0.
                return (lastOnPage && navbarVisible) ? (double) Application.Current.Resources["nonListViewBottomHeight"] : 5.0;
            }
        }

        /// <summary>
        /// Counts fields currently shown, not all headers.
        /// </summary>
        public int visibleFieldsCount => _visibleProviderFields.Count;
        public static readonly BindableProperty fieldValueChangedProperty = BindableProperty.Create(nameof(fieldValueChanged), typeof(ProviderFieldValueChanged), typeof(ApProvider), null, BindingMode.TwoWay);


        // events

        public event OnProviderParamsRequestedDelegate onProviderParamsRequested;
        /// <summary>
        /// Optional filter consulted in updateVisibleFields; returning false keeps a visible field
        /// out of the list.
        /// </summary>
        public event OnAddVisibleField onAddVisibleField;

        public ApProvider()
        {
            // Only loads the XAML; no service or data is touched until initialize is called.
            InitializeComponent();
        }

        // the listview rendering process seems to need a force-resize after scrolling - this is implemented here

        private void forceRedraw(object sender, ScrolledEventArgs e)
        {
            // Called by the list's ScrollView Scrolled event while initialize is active; it sets
            // the main page Height through reflection to one unit more than its current value to
            // force a relayout.
            if (_up) return;
            _up = true;
            typeof(VisualElement).GetProperty("Height").SetValue(Application.Current.MainPage, Application.Current.MainPage.Height + 1);
        }

        /// <summary>
        /// Sequence: ensure a service, bind, then stop if already initialized; otherwise set up
        /// grouping, hook canChangeData, initialize the service, send parameters, load the first
        /// record, build and bind fields. Each server failure shows the message and returns before
        /// _initialized is set, so initialized stays false.
        /// </summary>
        public virtual async Task initialize()
        {
            if (providerService == null)
            {
                // Without an injected service, a remote one is created from the bindable
                // serverClass and serverContext values, which must already be set.
                providerService = new ApProviderRemote(App.client, serverClass, serverContext);
            }

            // Done before the initialized check so the XAML bindings see the service even on a
            // repeated call.
            BindingContext = providerService;

            if (initialized)
                return;

            // item grouping

            if (enableGroups)
            {
                // Field models are grouped in the list by their groupName property when
                // enableGroups is on.
                GroupDescriptor groupDesc = new GroupDescriptor();
                groupDesc.PropertyName = "groupName";
                lstProviderFields.DataSource.GroupDescriptors.Add(groupDesc);
            }

            // subscribe to parent validation events

            (providerService as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler((sender, e) =>
            {
                // isReadOnly folds in canChangeData, so a change there must be re-announced under
                // isReadOnly for bindings to update.
                if (String.Equals(e.PropertyName, nameof(providerService.canChangeData)))
                    OnPropertyChanged(nameof(isReadOnly));
            });

            // The navbar is shown only when there is no workflow entry, i.e. workflowEntryId is
            // zero or negative.
            navbarVisible = (providerService.workflowEntryId <= 0) ? true : false;

            (bool ok, string message) result;
            RPCBuffer autoCompleteRules;

            // initialize component

            if (!providerService.initialized)
            {
                // The service may already be initialized when it was injected, in which case this
                // call is skipped.
                result = await providerService.initialize();
                if (!result.ok)
                {
                    ScreenUtils.showException(result.message);
                    return;
                }
            }

            // set parent params

            autoCompleteRules = new RPCBuffer();
            // Subscribers fill the buffer with parameters for the service; with no subscriber or
            // an empty buffer, setParams is not called.
            onProviderParamsRequested?.Invoke(this, autoCompleteRules);

            if (autoCompleteRules.hasData)
            {
                result = await providerService.setParams(autoCompleteRules);

                if (!result.ok)
                {
                    ScreenUtils.showException(result.message);
                    return;
                }
            }

            // get first record

            if (LoadFirstRecord)
            {
                result = await providerService.getFirstRecord();

                // A failure with a null message is not reported and initialization continues, so
                // an empty result set does not stop the view.
                if (!result.ok && result.message != null)
                {
                    ScreenUtils.showException(result.message);
                    return;
                }
            }

            // Edit mode is held while fields are built so value changes during setup can be told
            // apart from user input; endEdit runs in finally even if building throws.
            beginEdit();
            (lstProviderFields.GetScrollView()).Scrolled += forceRedraw;
            try
            {
                // build providers fields array
                buildProviderFields();
                repaint();

                // ItemsSource is assigned only after the fields exist and repaint has set their
                // record.
                doLateBind();

                _initialized = true;
            }
            finally
            {
                endEdit();
            }

            // After a short delay on the UI thread the list is scrolled to offset 20, which fires
            // forceRedraw, and then the handler is detached.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(10);
                lstProviderFields.ScrollTo(20.00, true);
                (lstProviderFields.GetScrollView()).Scrolled -= forceRedraw;
            });
        }
        
        /// <summary>
        /// Runs when the lookup popup closes; only an actual selection moves the service cursor, by
        /// passing the selected id as a one-element key array, and the fields are then rebound by
        /// repaint.
        /// </summary>
        private async void

        popupClosing(object pSender, EventArgs pE)
        {
            // locate record corresponding to searchgrid selected visible key 
            if (_searchgrid.valueWasSelected)
            {
                await providerService.locateRecord(new object[] { _searchgrid.valueSelectedId });
                this.repaint();
            }
        }

        /// <summary>
        /// Rebuilds the visible list from the header rows and keeps the current scroll offset,
        /// which is read before Clear. A field is visible only when its header says so and it is
        /// not blocked by a preceding conditioner. A field with a providerHeaderKeyIndex of zero or
        /// more is added only when its value is non-null and not equal to 0, or the form has no
        /// workflow (workflowFormId &lt;= 0).
        /// </summary>
        public virtual void updateVisibleFields()
        {
            double scrollY = lstProviderFields.GetScrollView().ScrollY;
            _visibleProviderFields.Clear();
            RPCBuffer headers = providerService.headersData;
            bool hasVisibleConditioner = false;
            bool fieldIsConditioned = false;
            bool fieldHasConditionedBy = false;
            headers.first();
            while (!headers.eof)
            {
                // A non-negative key index marks a field that is filled from another one.
                fieldHasConditionedBy = (headers.fieldAsInt["providerHeaderKeyIndex"] >= 0);
                // Conditioning carries over from the previous row. Example: row 0 is a visible
                // conditioner, so row 1 with conditionedBy 0 is hidden; that keeps
                // hasVisibleConditioner true, and row 2 with conditionedBy 2 is allowed again.
                fieldIsConditioned = ((hasVisibleConditioner && _providerFields[headers.recNo].conditionedBy>1) || !hasVisibleConditioner);
                _providerFields[headers.recNo].isVisible = ( headers.fieldAsBool["providerHeaderVisible"] && fieldIsConditioned );
                _providerFields[headers.recNo].readOnly = headers.fieldAsBool["providerHeaderReadOnly"];
                // A row that is itself a conditioner or was hidden by the rule makes the next row
                // face the conditionedBy check.
                hasVisibleConditioner = ( headers.fieldAsBool["providerHeaderIsConditioner"] || !fieldIsConditioned);
                if (_providerFields[headers.recNo].isVisible)
                {
                    // Equals(0) compares against an Int32 zero, so a value of 0 counts as empty
                    // here.
                    if ((!fieldHasConditionedBy)||(_providerFields[headers.recNo].fieldValue != null && !_providerFields[headers.recNo].fieldValue.Equals(0)) || providerService.workflowFormId <= 0)
                    {
                        if (onAddVisibleField != null)
                        {
                            if (onAddVisibleField(_providerFields[headers.recNo], headers.recNo))
                                _visibleProviderFields.Add(_providerFields[headers.recNo]);
                        }
                        else
                            _visibleProviderFields.Add(_providerFields[headers.recNo]);
                    }
                }
                headers.next();
            }
            
            // The list items are refreshed so the changed visibility and read-only flags show at
            // once.
            lstProviderFields.RefreshListViewItem(-1, -1, false);

            // The restore is queued with a short delay so it runs after the list has applied the
            // new items.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(10);
                lstProviderFields.ScrollTo(scrollY, true);
            });
        }

        // background search

        protected void btnReadFlexGridHandle(object pSender, EventArgs pE)
        {
            // The popup takes 85% of the main page height and 95% of its width, and slides in from
            // the right.
            Popup popup = new Popup(pSender) {HeightRequest = Application.Current.MainPage.Height * 0.85, WidthRequest = Application.Current.MainPage.Width * 0.95, animationType = PopupAnimationType.patSlideFromRight};


            // This has to run before ReadFlexGridHandle is read on the next line, which passes the
            // handle into the lookup.
            providerService.GetReadFlexGridHandle();

           
            _searchgrid = new ApLookupList(popup,providerService.ReadFlexGridHandle, serverContext, "Teste Search");

            // The template always returns the same lookup instance, so popupClosing reads the
            // selection from the object that was shown.
            popup.contentTemplate = new DataTemplate(() =>
            {
                return _searchgrid;
            });

            // Subscribed before the popup is shown so no close is missed.
            popup.onPopupClose += popupClosing;

            _searchgrid.initialize();

            // Runs the application's initialization over the popup's content tree before it
            // appears.
            App.cascadeInitialize(popup.Content);

            popup.showPopup();
        }
        
        protected void doLateBind()
        {
            // The observable collection is bound once; later changes to it reach the list without
            // rebinding.
            this.lstProviderFields.ItemsSource = _visibleProviderFields;
        }
        /// <summary>
        /// Does nothing unless initialized; otherwise a remote service is terminated and the
        /// reference dropped, so a later initialize builds a new remote service.
        /// </summary>
        public async Task finalize()
        {
            if (initialized)
            {
                if (providerService is IRemoteBaseComponentService remoteService)
                    await remoteService.terminate();
                providerService = null;
            }
        }
        
        /// <summary>
        /// Attached by buildProviderFields as the valueChanged handler of headers marked
        /// providerHeaderBaseForCep. It asks the service for data keyed by the field id and its
        /// string value, then copies each returned row into another field. Column 0 gives the
        /// target index and column 1 the value: with more than two columns it is read as an int,
        /// otherwise as a string. Example: row (3, "x") with two columns sets
        /// ProviderFields[3].fieldValue to "x".
        /// </summary>
        protected async void RetrieveCepInfo(ApProviderFieldModel pSender)
        {
            OnShowOrHideFullPageActivityIndicator?.Invoke(this, true);
            try
            {
                var (ok, record) = await providerService.fetchCEPData(pSender.id, pSender.fieldValue as string);

                RPCBuffer cepData = record;
                cepData.first();
                while (!cepData.eof)
                {
                    pSender.owner.ProviderFields[cepData.fieldAsInt[0]].fieldValue = cepData.fieldCount > 2 ? (object)cepData.fieldAsInt[1] : cepData.fieldAsString[1];
                    cepData.next();
                }
            }
            finally
            {
                // The indicator is hidden in finally, so it does not stay on when the fetch or a
                // row throws.
                OnShowOrHideFullPageActivityIndicator?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Creates one model per header row in header order, appending to _providerFields, then
        /// works out the visible subset.
        /// </summary>
        protected virtual void buildProviderFields()
        {
            RPCBuffer headers = providerService.headersData;
            _visibleProviderFields.Clear();
            foreach (RPCRecord header in headers)
            {
                ApProviderFieldModel field = providerFieldGenerator.getApProviderFieldInstance(header);
                field.providerService = providerService;
                // This adds the delegate that fieldValueChanged holds now; handlers added to the
                // event later do not reach fields already built.
                field.valueChanged += fieldValueChanged;
                if (header["providerHeaderBaseForCep"].asBoolean)
                    field.valueChanged += RetrieveCepInfo;
                field.isRequired = header["providerHeaderRequired"].asBoolean;
                _providerFields.Add(field);
            }
            updateVisibleFields();
        }

        /// <summary>
        /// Dirty flags are pushed to the service first, then required fields are checked, and only
        /// a passing check leads to postRecord. Any failure message is shown here and also
        /// returned.
        /// </summary>
        public virtual async Task<(bool ok, string message)> saveData()
        {
            OnShowOrHideFullPageActivityIndicator?.Invoke(this, true);
            try
            {
                await updateDirtyFields();
                var (ok, message) = await validateRequiredFields();
                if (ok)
                {
                    (ok, message) = await providerService.postRecord();
                }

                if (!ok)
                    ScreenUtils.showException(message);

                return (ok, message);
            }
            finally
            {
                OnShowOrHideFullPageActivityIndicator?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Starts a new record on the service inside an edit bracket, then refreshes read-only
        /// state, borders and the record binding; with no service it returns (true, "") and changes
        /// nothing.
        /// </summary>
        public (bool ok, string message) insertData()
        {
            var ok = true;
            var message = "";

            beginEdit();
            try
            {
                if (providerService != null)
                {
                    (ok, message) = providerService.newRecord();

                    propagateFieldReadyOnly();
                    // atualiza a cor da borda
                    updateBorderColor();
                    repaint();
                }
            }
            finally
            {
                endEdit();
            }
            
            return (ok, message);
        }
        
        /// <summary>
        /// Same as insertData but puts the current record into edit through updateRecord; borders
        /// are not refreshed here.
        /// </summary>
        public (bool ok, string message) updateData()
        {
            var ok = true;
            var message = "";
            beginEdit();
            try
            {
                if (providerService != null)
                {
                    (ok, message) = providerService.updateRecord();
                    propagateFieldReadyOnly();
                    repaint();
                }
            }
            finally
            {
                endEdit();
            }

            return (ok, message);
        }
        
        /// <summary>
        /// Rebinds fields only when the service has at least one record; with zero records the
        /// fields keep their previous recordOwner, and the list items are refreshed in both cases.
        /// </summary>
        public void repaint()
        {
            // refresh current data to all bound fields

            if (providerService != null)
            {
                // bind current data to component fields

                if (providerService.recordsData?.recordCount > 0)
                {
                    foreach (var field in _providerFields)
                        field.recordOwner = providerService.recordsData?.currentRecord;
                }
            }

            // unselect list item

            lstProviderFields.RefreshListViewItem(-1, -1, false);
        }

        /// <summary>
        /// Runs on the main thread and re-reads values only for fields the server marked as changed
        /// by the last consistency pass. The pre-pre pass flag takes precedence; whichever flag was
        /// used is cleared afterwards, so the next call looks at the other pass. Fields missing
        /// from the dictionary or mapped to false are left untouched.
        /// </summary>
        public async Task updateFieldValues()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // refresh current data to all bound fields

                if (providerService != null)
                {
                    // bind current data to component fields

                    if (providerService.recordsData?.recordCount > 0)
                    {
                        if (providerService.isPrePreConsistency)
                        {
                            foreach (var field in _providerFields)
                            {
                                if (providerService.FieldsModifiedByPrePreConsistency.ContainsKey(field.name) && providerService.FieldsModifiedByPrePreConsistency[field.name])
                                {
                                    field.isModifiedByPrePreConsistency = true;
                                    field.updateFieldValue();
                                }
                            }
                            providerService.isPrePreConsistency = false;
                        }
                        else
                        {
                            foreach (var field in _providerFields)
                            {
                                if (providerService.FieldsModifiedByPreConsistency.ContainsKey(field.name) && providerService.FieldsModifiedByPreConsistency[field.name])
                                {
                                    field.isModifiedByPreConsistency = true;
                                    field.updateFieldValue();
                                }
                            }
                            providerService.isPreConsistency = false;
                        }
                    }
                }

                // unselect list item

                lstProviderFields.RefreshListViewItem(-1, -1, false);
                // The short delay inside the main-thread call lets the list process the refresh
                // before the awaiting caller continues.
                await Task.Delay(10);
            });
        }

        // navigation
        async private void btnSave_Clicked(object pSender, EventArgs pE)
        {
            await saveData();
        }

        async private void btnNavFirstClicked(object pSender, EventArgs pE)
        {
            // Passing true is part of each navigation call; as in initialize, a failure without a
            // message is silent. On failure repaint is skipped.
            var (ok, message) = await providerService.getFirstRecord(true);

            if (!ok && message != null)
            {
                ScreenUtils.showException(message);
                return;
            }

            repaint();
        }

        async private void btnNavPriorClicked(object pSender, EventArgs pE)
        {
            var (ok, message) = await providerService.getPriorRecord(true);

            if (!ok && message != null)
            {
                ScreenUtils.showException(message);
                return;
            }

            repaint();
        }

        async private void btnNavNextClicked(object pSender, EventArgs pE)
        {
            var (ok, message) = await providerService.getNextRecord(true);

            if (!ok && message != null)
            {
                ScreenUtils.showException(message);
                return;
            }

            repaint();
        }

        async private void btnNavLastClicked(object pSender, EventArgs pE)
        {
            var (ok, message) = await providerService.getLastRecord(true);

            if (!ok && message != null)
            {
                ScreenUtils.showException(message);
                return;
            }

            repaint();
        }

        /// <summary>
        /// Walks up the Parent chain recursively until it meets a ContentPage, returning null at
        /// the root.
        /// </summary>
        private ContentPage findOwnerPage(Element pElement)
        {
            ContentPage page = pElement as ContentPage;
            if (page == null)
            {
                if (pElement?.Parent == null)
                    return null;
                else
                    return findOwnerPage(pElement.Parent);
            }
            else
                return page;
        }

        /// <summary>
        /// Returns the page content's previous IsEnabled so the caller can restore it; false is
        /// also returned when no page is found.
        /// </summary>
        public bool enableOrDisableOwner(bool pEnable)
        {
            ContentPage parentPage = findOwnerPage(this);
            if (parentPage != null)
            {
                bool oldValue = parentPage.Content.IsEnabled;
                parentPage.Content.IsEnabled = pEnable;
                return oldValue;
            }
            else
                return false;
        }

        /// <summary>
        /// Calls should be paired with endEdit, normally through try/finally as in initialize and
        /// insertData.
        /// </summary>
        private void beginEdit()
        {
            internalEditing = true;
            OnPropertyChanged(nameof(isEditing));
        }

        private void endEdit()
        {
            internalEditing = false;
            OnPropertyChanged(nameof(isEditing));
        }

        /// <summary>
        /// Brackets batched changes to the list's data source; each call needs a matching
        /// endEditFieldList.
        /// </summary>
        protected void beginEditFieldList()
        {
            (lstProviderFields.DataSource).BeginInit();
        }

        protected void endEditFieldList()
        {
            (lstProviderFields.DataSource).EndInit();
        }

        /// <summary>
        /// Hands the current value of the event's delegate to other classes in the assembly, such
        /// as field generators.
        /// </summary>
        protected internal ProviderFieldValueChanged getFieldChangedEvent()
        {
            return fieldValueChanged;
        }

        /// <summary>
        /// Only fields in the visible list are notified; hidden models are left as they are.
        /// </summary>
        public void propagateFieldReadyOnly()
        {
            foreach (ApProviderFieldModel field in _visibleProviderFields)
            {
                field.notifyReadOnlyChange();
            }
        }

        public void propagateFieldVisibility()
        {
            foreach (ApProviderFieldModel field in _visibleProviderFields)
            {
                field.notifyVisibilityChange();
            }
        }

        /// <summary>
        /// Returns early when not initialized or no service, and the outer finally still hides the
        /// indicator. The record is repainted even when refresh reports an error.
        /// </summary>
        async private void pullToRefresh_Refreshing(object pSender, EventArgs pE)
        {
            OnShowOrHideFullPageActivityIndicator?.Invoke(pSender, true);
            try
            {
                if (!this.initialized || providerService == null)
                    return;

                beginEdit();
                try
                {
                    var (ok, message) = await providerService.refresh(true);

                    if (!ok && message != null)
                    {
                        ScreenUtils.showException(message);
                    }

                    repaint();
                }
                finally
                {
                    endEdit();
                }
            }
            finally
            {
                OnShowOrHideFullPageActivityIndicator?.Invoke(pSender, false);
            }
        }

        public event EventHandler<bool> OnShowOrHideFullPageActivityIndicator;

        private void btnInsert(object pSender, EventArgs pE)
        {
            insertData();
        }

        private void btnUpdate(object pSender, EventArgs pE)
        {
            updateData();
        }

        /// <summary>
        /// Any non-empty message is shown whether or not the delete succeeded, and the view is
        /// repainted either way.
        /// </summary>
        async private void btnDelete(object pSender, EventArgs pE)
        {
            OnShowOrHideFullPageActivityIndicator?.Invoke(pSender, true);
            try
            {
                var (ok, message) = await providerService.deleteRecord();

                if (!string.IsNullOrEmpty(message))
                    ScreenUtils.showException(message);

                repaint();
            }
            finally
            {
                OnShowOrHideFullPageActivityIndicator?.Invoke(pSender, false);
            }
        }

        /// <summary>
        /// After cancelling, data is reloaded through the pull-to-refresh handler; being async void
        /// it runs without being awaited here.
        /// </summary>
        private void btnCancel(object pSender, EventArgs pE)
        {
            if (providerService != null)
            {
                providerService.cancelEdit();
                this.pullToRefresh_Refreshing(pSender, pE);
            }
        }

        /// <summary>
        /// Any non-empty message returned by saveData is shown here, whether the save succeeded or
        /// not.
        /// </summary>
        async private void btnPost(object pSender, EventArgs pE)
        {
            var (ok, message) = await saveData();

            if (!string.IsNullOrEmpty(message))
                ScreenUtils.showException(message);

            repaint();
        }

        /// <summary>
        /// Runs on a worker thread over all fields, hidden ones included, and stops at the first
        /// required field with a null value. Example: A required and filled, B required and empty,
        /// C required and empty gives ok false and a message naming B's labelText only.
        /// </summary>
        public async Task<(bool ok, string message)> validateRequiredFields()
        {
            var errMsg = string.Empty;
            var message = errMsg;
            bool ok = true;
            await Task.Run(() =>
            {
                foreach (ApProviderFieldModel field in _providerFields)
                {
                    if (field.isRequired && field.fieldValueIsNull)
                    {
                        errMsg = $"O campo {field.labelText} é de preenchimento obrigatório";
                        message = errMsg;
                        ok = false;
                        break;
                    }
                }
            });
            return (ok, message);
        }

        /// <summary>
        /// Clears the service's dirty map and writes each field's isDirty under its name; for two
        /// fields with the same name the later one wins.
        /// </summary>
        public async Task updateDirtyFields()
        {
            await Task.Run(() =>
            {
                providerService.dirtyFieldStatus.Clear();
                foreach (ApProviderFieldModel field in _providerFields)
                {
                    providerService.dirtyFieldStatus[field.name] = field.isDirty;
                }
            });
        }

        /// <summary>
        /// Posts the record in consistency mode with optional extra headers. An empty message is
        /// taken as success even if ok was false: changed field values are reloaded and required
        /// fields are checked if asked. Example: the service returns (false, "") so ok becomes
        /// true; a non-empty message keeps the service's ok and is shown when false.
        /// </summary>
        public virtual async Task<(bool ok, string message)> executePreConsistency(bool isValidateRequiredFields, object[] pAdditionalHeaders = null)
        {
            await updateDirtyFields();
            var (ok, message) = await providerService.postRecord(true, pAdditionalHeaders);

            if(message.Equals(String.Empty))
            {
                ok = true;
                await updateFieldValues();

                if (isValidateRequiredFields)
                {
                    (ok, message) = await validateRequiredFields();
                }
            }
            
            if (!ok)
                ScreenUtils.showException(message);

            return (ok, message);
        }
        
        // atualiza a borda dos compoentes, se necessario
        public void updateBorderColor()
        {
            // Only visible fields are updated, as in propagateFieldReadyOnly.
            foreach (ApProviderFieldModel field in _visibleProviderFields)
            {
                field.updateBorderColor();
            }
        }
    }
}
