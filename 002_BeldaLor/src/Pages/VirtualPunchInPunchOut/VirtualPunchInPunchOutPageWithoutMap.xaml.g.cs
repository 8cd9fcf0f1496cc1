#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.VirtualClockInClockOut;
using BeldaLor.Helpers;
using BeldaLor.PlatformServices;
using Xamarin.Forms;

namespace BeldaLor.Pages.VirtualPunchInPunchOut {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public class VirtualPunchInPunchOutPageWithoutMap : BeldaLor.Pages.ContentPageBase, BeldaLor.Helpers.IRecognitionCamera, BeldaLor.PlatformServices.IVirtualPunchInOut {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private BeldaLor.Pages.ContentPageBase @this;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label lblTime;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label lblText;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label lblTextHeaderList;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.BoxView boxDivisor;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Syncfusion.ListView.XForms.SfListView lstLastRecords;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Button btnDoPunch;
        
        private IVirtualClockInClockOutService _virtualClock;
        private IVirtualPunchNotificationCenter _virtualPunchNotificationCenter;
        private DateTime _clockTime;
        private global::Xamarin.Essentials.Location UserPosition;
        private readonly bool _offline;
        private readonly bool _useSSO;
        public DateTime _dateTimeEnter;
        public int _diffEnterExitBack;
        public bool _inBackGround;
        private readonly IDictionary<string, object> AppProperties = Application.Current.Properties;
        private bool _isClockCanceled = true;
        private readonly string _userPassword = "";
        
        public bool CanPunch {
            get {
                if (UserPosition != null || !HasConfigPerimeter) {
                    if (_virtualClock != null) {
                        return ((IRemoteBaseComponentService)_virtualClock).initialized;
                    }
                }
                return false;
            }
        }
        
        private bool HasConfigPerimeter {
            get {
                return AppProperties.TryGetValue("TemPerimetroConfigurado", out object configured) && (bool)configured;
            }
        }
        
        public bool hasPunch {
            get {
                return _virtualClock?.punchHistory?.Count > 0;
            }
        }
        
        public DateTime DateTimeEnter {
            get { return _dateTimeEnter; }
            set { _dateTimeEnter = value; }
        }
        
        public bool InBackGround {
            get { return _inBackGround; }
            set { _inBackGround = value; }
        }
        
        public int DiffEnterExitBack {
            get { return _diffEnterExitBack; }
            set { _diffEnterExitBack = value; }
        }
        
        public VirtualPunchInPunchOutPageWithoutMap(string pServerContext) : base(pServerContext) {
            _dateTimeEnter = DateTime.Now;
            canHideActivityIndicatorAfterInitialize = false;
            InitializeComponent();
        }
        
        public VirtualPunchInPunchOutPageWithoutMap(bool pOffline, string pUserPassword, bool pUseSSO) : this(string.Empty) {
            _offline = pOffline;
            _useSSO = pUseSSO;
            if (pOffline) {
                _userPassword = pUserPassword;
            }
        }
        
        protected override bool internalInitialize() {
            IDictionary<string, object> properties = Application.Current.Properties;
            if (_offline) {
                if (properties.TryGetValue("lastLoginUserId", out object lastLoginUserId)) {
                    if (App.IsAutoDateTimeAndroid() && !App.IsAutoDateTime()) {
                        ScreenUtils.showException(getDisplayString("DateTimeNotSincronized"));
                        return false;
                    }
                    _virtualClock = new VirtualClockInClockOutOffline((int)lastLoginUserId, App.database, _userPassword, properties, "dateTimeSync", "dateTimeSyncDif", "initialElapsedRealtime", App.elapsedRealtime, App.IsAutoDateTimeAndroid());
                    DateTime lastClockTime = _virtualClock.lastClockTime;
                    if (lastClockTime.Year == 2000 && lastClockTime.Month == 1 && lastClockTime.Day == 1) {
                        ScreenUtils.showException(LocalizationExtension.getDisplayString("NeedSynchronize"));
                        return false;
                    }
                }
            } else {
                _virtualClock = new VirtualClockInClockOutRemote(App.client, "", App.database, properties);
            }
            if (_virtualClock == null) {
                return false;
            }
            InitVirtualClock();
            return true;
        }
        
        private async void InitVirtualClock() {
            (bool success, string message) = await _virtualClock.initialize(true).ConfigureAwait(true);
            if (!success) {
                ScreenUtils.showException(message);
            } else {
                OnPropertyChanged("CanPunch");
                showOrHideFullPageActivityIndicator(false);
                Task<(bool, string)> historyTask = _virtualClock.getPunchHistory();
                startClock(false);
                (success, message) = await historyTask;
                if (!success) {
                    ScreenUtils.showException(message);
                } else {
                    Device.BeginInvokeOnMainThread(() => {
                        lstLastRecords.ItemsSource = new ObservableCollection<PunchInfo>(_virtualClock.punchHistory);
                        OnPropertyChanged("hasPunch");
                    });
                }
            }
        }
        
        protected override void internalFinalize(List<Task> pEndTasks) {
            stopClock();
            lstLastRecords.ItemsSource = null;
            pEndTasks.Add(((IRemoteBaseComponentService)_virtualClock).terminate());
        }
        
        private async void BtnDoPunch_Clicked(object pSender, EventArgs pE) {
            if (_virtualClock.getFace) {
                await ScreenUtils.ShowRecognitionCamera(this);
            } else {
                DoPunch(null, "");
            }
        }
        
        public async void DoPunch(byte[] pPunchPhoto, string pEmployeeBadge) {
            bool punchOk = false;
            string punchMessage = "";
            showOrHideFullPageActivityIndicator(true);
            try {
                (punchOk, punchMessage) = await (HasConfigPerimeter && UserPosition != null
                    ? _virtualClock.doPunch(UserPosition.Latitude, UserPosition.Longitude, pPunchPhoto, default(DateTime?), _useSSO)
                    : _virtualClock.doPunch(default(DateTime?), _useSSO));
                if (punchOk) {
                    (bool historyOk, string historyMessage) = await _virtualClock.getPunchHistory();
                    if (historyOk) {
                        lstLastRecords.ItemsSource = new ObservableCollection<PunchInfo>(_virtualClock.punchHistory);
                        OnPropertyChanged("hasPunch");
                    }
                }
            } finally {
                showOrHideFullPageActivityIndicator(false);
            }
            if (punchOk) {
                if (!_offline) {
                    await App.getNavigationPage().PopAsync();
                    ScreenUtils.showOkToast(punchMessage, 2000, async () => {
                        await App.showAppRatingDialog();
                    });
                } else {
                    App.setMainPage(new BeldaLor.Pages.Login.UserLogin());
                    ScreenUtils.showOkToast(punchMessage, 2000, null);
                }
            } else {
                ScreenUtils.showException(punchMessage);
            }
        }
        
        private void stopClock() {
            _isClockCanceled = true;
            lblTime.Text = "00:00";
        }
        
        private void startClock(bool pReSync) {
            _clockTime = _virtualClock.lastClockTime;
            lblTime.Text = _clockTime.ToString("HH:mm");
            _isClockCanceled = false;
            _virtualPunchNotificationCenter = DependencyService.Get<IVirtualPunchNotificationCenter>(DependencyFetchTarget.GlobalInstance);
            _virtualPunchNotificationCenter.VirtualPunchInPunchOutPageWithoutMap = this;
            Device.StartTimer(new TimeSpan(0, 0, 1), () => {
                if (_isClockCanceled) {
                    Device.BeginInvokeOnMainThread(() => {
                        lblTime.Text = "00:00";
                    });
                    return false;
                }
                if (!_inBackGround) {
                    if (_diffEnterExitBack > 0) {
                        _clockTime = _clockTime.AddSeconds(_diffEnterExitBack);
                        _diffEnterExitBack = 0;
                    } else {
                        _clockTime = _clockTime.AddSeconds(1d);
                    }
                    Device.BeginInvokeOnMainThread(() => {
                        lblTime.Text = _clockTime.ToString("HH:mm");
                    });
                }
                return true;
            });
        }
        
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly.GetName(), ResourcePath = "Pages/VirtualPunchInPunchOut/VirtualPunchInPunchOutPageWithoutMap.xaml", Instance = this})) {
                __InitComponentRuntime();
                return;
            }
            if ((global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null) && (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null)) {
                __InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource1 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::Xamarin.Forms.Label __resource1 = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource2 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::BeldaLor.Helpers.LocalizationExtension __mapExtension1 = new global::BeldaLor.Helpers.LocalizationExtension();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource3 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource4 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::Xamarin.Forms.Label __resource2 = new global::Xamarin.Forms.Label();
            global::BeldaLor.Helpers.LocalizationExtension __mapExtension2 = new global::BeldaLor.Helpers.LocalizationExtension();
            global::Xamarin.Forms.Label __resource3 = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.BoxView __resource4 = new global::Xamarin.Forms.BoxView();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource5 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::Xamarin.Forms.Xaml.ReferenceExtension __referenceExtension1 = new global::Xamarin.Forms.Xaml.ReferenceExtension();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource6 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension1 = new global::Xamarin.Forms.Xaml.BindingExtension();
            global::BeldaLor.Helpers.LocalizationExtension __mapExtension3 = new global::BeldaLor.Helpers.LocalizationExtension();
            global::Xamarin.Forms.Label __resource5 = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.Xaml.ReferenceExtension __referenceExtension2 = new global::Xamarin.Forms.Xaml.ReferenceExtension();
            global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension2 = new global::Xamarin.Forms.Xaml.BindingExtension();
            global::Xamarin.Forms.DataTemplate __resource6 = new global::Xamarin.Forms.DataTemplate();
            global::Syncfusion.ListView.XForms.SfListView __resource7 = new global::Syncfusion.ListView.XForms.SfListView();
            global::Xamarin.Forms.StackLayout __resource8 = new global::Xamarin.Forms.StackLayout();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource7 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource8 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::BeldaLor.Helpers.LocalizationExtension __mapExtension4 = new global::BeldaLor.Helpers.LocalizationExtension();
            global::Xamarin.Forms.Xaml.ReferenceExtension __referenceExtension3 = new global::Xamarin.Forms.Xaml.ReferenceExtension();
            global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension3 = new global::Xamarin.Forms.Xaml.BindingExtension();
            global::Xamarin.Forms.Button __resource9 = new global::Xamarin.Forms.Button();
            global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource9 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
            global::Xamarin.Forms.BoxView __resource10 = new global::Xamarin.Forms.BoxView();
            global::Xamarin.Forms.StackLayout __resource11 = new global::Xamarin.Forms.StackLayout();
            global::Xamarin.Forms.StackLayout __resource12 = new global::Xamarin.Forms.StackLayout();
            global::Xamarin.Forms.AbsoluteLayout __resource13 = new global::Xamarin.Forms.AbsoluteLayout();
            VirtualPunchInPunchOutPageWithoutMap __nameScopeExtension1;
            global::Xamarin.Forms.Internals.INameScope __nameScope1 = global::Xamarin.Forms.Internals.NameScope.GetNameScope(__nameScopeExtension1 = this) ?? new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(__nameScopeExtension1, __nameScope1);
            __nameScope1.RegisterName("this", __nameScopeExtension1);
            if (__nameScopeExtension1.StyleId == null) __nameScopeExtension1.StyleId = "this";
            __nameScope1.RegisterName("lblTime", __resource1);
            if (((global::Xamarin.Forms.Element)__resource1).StyleId == null) ((global::Xamarin.Forms.Element)__resource1).StyleId = "lblTime";
            __nameScope1.RegisterName("lblText", __resource2);
            if (((global::Xamarin.Forms.Element)__resource2).StyleId == null) ((global::Xamarin.Forms.Element)__resource2).StyleId = "lblText";
            __nameScope1.RegisterName("lblTextHeaderList", __resource3);
            if (((global::Xamarin.Forms.Element)__resource3).StyleId == null) ((global::Xamarin.Forms.Element)__resource3).StyleId = "lblTextHeaderList";
            __nameScope1.RegisterName("boxDivisor", __resource4);
            if (((global::Xamarin.Forms.Element)__resource4).StyleId == null) ((global::Xamarin.Forms.Element)__resource4).StyleId = "boxDivisor";
            __nameScope1.RegisterName("lstLastRecords", __resource7);
            if (((global::Xamarin.Forms.Element)__resource7).StyleId == null) ((global::Xamarin.Forms.Element)__resource7).StyleId = "lstLastRecords";
            __nameScope1.RegisterName("btnDoPunch", __resource9);
            if (((global::Xamarin.Forms.Element)__resource9).StyleId == null) ((global::Xamarin.Forms.Element)__resource9).StyleId = "btnDoPunch";
            this.@this = __nameScopeExtension1;
            this.lblTime = __resource1;
            this.lblText = __resource2;
            this.lblTextHeaderList = __resource3;
            this.boxDivisor = __resource4;
            this.lstLastRecords = __resource7;
            this.btnDoPunch = __resource9;
            __resource13.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __resource13.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __resource12.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10d, 0d, 10d, 20d));
            __resource12.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(1D, 1D, 1D, 1D));
            __resource12.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0.0, 0.0, 1.0, 1.0));
            __resource12.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.All);
            __resource11.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0d);
            __resource1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            __resource1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.EndAndExpand);
            __staticresource1.Key = "open-sans-light";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider1 = __staticresource1;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider1 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider1 = __valueProvider1;
            System.Type __propertyProvider1 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters1 = new object[]{
                    __resource1,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider1 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters1, global::Xamarin.Forms.Label.FontFamilyProperty, __nameScope1);
            object __targetObject1 = __simpleValueTargetProvider1;
            __valueTargetProvider1.Add(__propertyProvider1, __simpleValueTargetProvider1);
            __valueProvider1.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject1);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider2 = __valueTargetProvider1;
            System.Type __propertyProvider2 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver1 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver1.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver1.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver1.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver1.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver1.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver1.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider1.Add(__propertyProvider2, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver1, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider1.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(23, 21)));
            object __object1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider1).ProvideValue(__valueProvider1);
            __resource1.FontFamily = (string)__object1;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object1, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 23, 21);
            __resource1.SetValue(global::Xamarin.Forms.Label.TextProperty, "00:00");
            __resource1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("60"));
            __resource1.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d, 100d, 0d, 0d));
            __resource11.Children.Add(__resource1);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource1, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 19, 22);
            __resource2.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            __resource2.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            __staticresource2.Key = "caseConverter";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider2 = __staticresource2;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider3 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider2 = __valueProvider3;
            System.Type __propertyProvider3 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters2 = new object[]{
                    __mapExtension1,
                    __resource2,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider2 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters2, typeof(global::BeldaLor.Helpers.LocalizationExtension).GetRuntimeProperty("Converter"), __nameScope1);
            object __targetObject2 = __simpleValueTargetProvider2;
            __valueTargetProvider2.Add(__propertyProvider3, __simpleValueTargetProvider2);
            __valueProvider3.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject2);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider4 = __valueTargetProvider2;
            System.Type __propertyProvider4 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver2 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver2.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver2.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver2.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver2.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver2.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver2.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider2.Add(__propertyProvider4, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver2, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider3.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(32, 21)));
            object __object2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider2).ProvideValue(__valueProvider3);
            __mapExtension1.Converter = (global::Xamarin.Forms.IValueConverter)__object2;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object2, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 32, 21);
            __mapExtension1.ConverterParameter = "u";
            __mapExtension1.text = "PunchClockTime";
            object __object3 = __mapExtension1.ProvideValue(null);
            __resource2.Text = (string)__object3;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object3, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 32, 21);
            __staticresource3.Key = "open-sans-light";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider3 = __staticresource3;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider5 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider3 = __valueProvider5;
            System.Type __propertyProvider5 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters3 = new object[]{
                    __resource2,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider3 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters3, global::Xamarin.Forms.Label.FontFamilyProperty, __nameScope1);
            object __targetObject3 = __simpleValueTargetProvider3;
            __valueTargetProvider3.Add(__propertyProvider5, __simpleValueTargetProvider3);
            __valueProvider5.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject3);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider6 = __valueTargetProvider3;
            System.Type __propertyProvider6 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver3 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver3.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver3.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver3.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver3.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver3.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver3.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider3.Add(__propertyProvider6, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver3, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider5.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(33, 21)));
            object __object4 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider3).ProvideValue(__valueProvider6);
            __resource2.FontFamily = (string)__object4;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object4, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 33, 21);
            __resource2.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("17"));
            __staticresource4.Key = "SubItemTextColor";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider4 = __staticresource4;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider7 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider4 = __valueProvider7;
            System.Type __propertyProvider7 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters4 = new object[]{
                    __resource2,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider4 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters4, global::Xamarin.Forms.Label.TextColorProperty, __nameScope1);
            object __targetObject4 = __simpleValueTargetProvider4;
            __valueTargetProvider4.Add(__propertyProvider7, __simpleValueTargetProvider4);
            __valueProvider7.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject4);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider8 = __valueTargetProvider4;
            System.Type __propertyProvider8 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver4 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver4.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver4.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver4.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver4.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver4.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver4.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider4.Add(__propertyProvider8, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver4, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider7.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(35, 21)));
            object __object5 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider4).ProvideValue(__valueProvider8);
            __resource2.TextColor = (global::Xamarin.Forms.Color)__object5;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object5, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 35, 21);
            __resource2.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d));
            __resource11.Children.Add(__resource2);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource2, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 28, 22);
            __resource8.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            __resource8.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            __resource8.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 250d);
            __resource8.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d, 80d, 0d, 20d));
            __resource3.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            __resource3.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
            __mapExtension2.text = "LastEntries";
            object __object6 = __mapExtension2.ProvideValue(null);
            __resource3.Text = (string)__object6;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object6, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 48, 25);
            __resource3.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("15"));
            __resource3.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d));
            __resource8.Children.Add(__resource3);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource3, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 44, 26);
            __resource4.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
            __resource4.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __resource4.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1d);
            __resource4.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d));
            __resource4.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.592156887054443D, 0.592156887054443D, 0.592156887054443D, 1D));
            __resource4.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.2d);
            __resource8.Children.Add(__resource4);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource4, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 52, 26);
            __resource5.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
            __resource5.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __resource5.SetValue(global::Xamarin.Forms.Label.MaxLinesProperty, 3);
            __resource5.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.TailTruncation);
            __resource5.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            __staticresource5.Key = "open-sans-light";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider5 = __staticresource5;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider9 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider5 = __valueProvider9;
            System.Type __propertyProvider9 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters5 = new object[]{
                    __resource5,
                    __resource8,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider5 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters5, global::Xamarin.Forms.Label.FontFamilyProperty, __nameScope1);
            object __targetObject5 = __simpleValueTargetProvider5;
            __valueTargetProvider5.Add(__propertyProvider9, __simpleValueTargetProvider5);
            __valueProvider9.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject5);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider10 = __valueTargetProvider5;
            System.Type __propertyProvider10 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver5 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver5.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver5.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver5.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver5.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver5.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver5.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider5.Add(__propertyProvider10, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver5, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider9.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(67, 25)));
            object __object7 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider5).ProvideValue(__valueProvider10);
            __resource5.FontFamily = (string)__object7;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object7, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 67, 25);
            __resource5.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(0.537254929542542D, 0.537254929542542D, 0.537254929542542D, 1D));
            __referenceExtension1.Name = "this";
            global::Xamarin.Forms.Xaml.ReferenceExtension __parameterProvider6 = __referenceExtension1;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider11 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider6 = __valueProvider11;
            System.Type __propertyProvider11 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters6 = new object[]{
                    __bindingExtension1,
                    __resource5,
                    __resource8,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider6 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters6, typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Source"), __nameScope1);
            object __targetObject6 = __simpleValueTargetProvider6;
            __valueTargetProvider6.Add(__propertyProvider11, __simpleValueTargetProvider6);
            __valueProvider11.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject6);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider12 = __valueTargetProvider6;
            System.Type __propertyProvider12 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver6 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver6.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver6.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver6.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver6.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver6.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver6.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider6.Add(__propertyProvider12, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver6, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider11.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(69, 25)));
            object __object8 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider6).ProvideValue(__valueProvider12);
            __bindingExtension1.Source = __object8;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object8, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 69, 25);
            __staticresource6.Key = "inverseBoolConverter";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider7 = __staticresource6;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider13 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider7 = __valueProvider13;
            System.Type __propertyProvider13 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters7 = new object[]{
                    __bindingExtension1,
                    __resource5,
                    __resource8,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider7 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters7, typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Converter"), __nameScope1);
            object __targetObject7 = __simpleValueTargetProvider7;
            __valueTargetProvider7.Add(__propertyProvider13, __simpleValueTargetProvider7);
            __valueProvider13.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject7);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider14 = __valueTargetProvider7;
            System.Type __propertyProvider14 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver7 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver7.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver7.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver7.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver7.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver7.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver7.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider7.Add(__propertyProvider14, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver7, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider13.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(69, 25)));
            object __object9 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider7).ProvideValue(__valueProvider14);
            __bindingExtension1.Converter = (global::Xamarin.Forms.IValueConverter)__object9;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object9, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 69, 25);
            __bindingExtension1.Path = "hasPunch";
            global::Xamarin.Forms.BindingBase __binding1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)(__bindingExtension1)).ProvideValue(null);
            __resource5.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, __binding1);
            __mapExtension3.text = "VirtualClockNoLastEntries";
            object __object10 = __mapExtension3.ProvideValue(null);
            __resource5.Text = (string)__object10;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object10, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 70, 25);
            __resource8.Children.Add(__resource5);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource5, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 61, 26);
            __resource7.SetValue(global::Syncfusion.ListView.XForms.SfListView.SelectionModeProperty, global::Syncfusion.ListView.XForms.SelectionMode.None);
            __resource7.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
            __resource7.SetValue(global::Syncfusion.ListView.XForms.SfListView.IsScrollBarVisibleProperty, false);
            __resource7.SetValue(global::Syncfusion.ListView.XForms.SfListView.AutoFitModeProperty, global::Syncfusion.ListView.XForms.AutoFitMode.Height);
            __referenceExtension2.Name = "this";
            global::Xamarin.Forms.Xaml.ReferenceExtension __parameterProvider8 = __referenceExtension2;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider15 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider8 = __valueProvider15;
            System.Type __propertyProvider15 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters8 = new object[]{
                    __bindingExtension2,
                    __resource7,
                    __resource8,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider8 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters8, typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Source"), __nameScope1);
            object __targetObject8 = __simpleValueTargetProvider8;
            __valueTargetProvider8.Add(__propertyProvider15, __simpleValueTargetProvider8);
            __valueProvider15.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject8);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider16 = __valueTargetProvider8;
            System.Type __propertyProvider16 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver8 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver8.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver8.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver8.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver8.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver8.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver8.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider8.Add(__propertyProvider16, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver8, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider15.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(78, 25)));
            object __object11 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider8).ProvideValue(__valueProvider16);
            __bindingExtension2.Source = __object11;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object11, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 78, 25);
            __bindingExtension2.Path = "hasPunch";
            global::Xamarin.Forms.BindingBase __binding2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)(__bindingExtension2)).ProvideValue(null);
            __resource7.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, __binding2);
            global::Xamarin.Forms.DataTemplate __valueResource1 = __resource6;
            VirtualPunchInPunchOutPageWithoutMap.LastRecordTemplateLoader __loadValuesFunc1 = new VirtualPunchInPunchOutPageWithoutMap.LastRecordTemplateLoader();
            VirtualPunchInPunchOutPageWithoutMap.LastRecordTemplateLoader __loadValuesFuncContext1 = __loadValuesFunc1;
            __loadValuesFuncContext1.parentValues = new object[]{
                    __resource6,
                    __resource7,
                    __resource8,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            __loadValuesFuncContext1.root = this;
            ((global::Xamarin.Forms.Internals.IDataTemplate)__valueResource1).LoadTemplate = new global::System.Func<object>(__loadValuesFuncContext1.LoadDataTemplate);
            __resource7.SetValue(global::Syncfusion.ListView.XForms.SfListView.ItemTemplateProperty, __resource6);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource6, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 81, 34);
            __resource8.Children.Add(__resource7);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource7, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 72, 26);
            __resource11.Children.Add(__resource8);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource8, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 38, 22);
            __resource9.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.EndAndExpand);
            __staticresource7.Key = "DefaultButton";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider9 = __staticresource7;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider17 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider9 = __valueProvider17;
            System.Type __propertyProvider17 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters9 = new object[]{
                    __resource9,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider9 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters9, global::Xamarin.Forms.VisualElement.StyleProperty, __nameScope1);
            object __targetObject9 = __simpleValueTargetProvider9;
            __valueTargetProvider9.Add(__propertyProvider17, __simpleValueTargetProvider9);
            __valueProvider17.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject9);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider18 = __valueTargetProvider9;
            System.Type __propertyProvider18 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver9 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver9.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver9.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver9.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver9.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver9.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver9.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider9.Add(__propertyProvider18, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver9, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider17.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(111, 21)));
            object __object12 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider9).ProvideValue(__valueProvider18);
            ((global::Xamarin.Forms.NavigableElement) __resource9).Style = (global::Xamarin.Forms.Style)__object12;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object12, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 111, 21);
            __staticresource8.Key = "open-sans-semiBold";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider10 = __staticresource8;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider19 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider10 = __valueProvider19;
            System.Type __propertyProvider19 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters10 = new object[]{
                    __resource9,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider10 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters10, global::Xamarin.Forms.Button.FontFamilyProperty, __nameScope1);
            object __targetObject10 = __simpleValueTargetProvider10;
            __valueTargetProvider10.Add(__propertyProvider19, __simpleValueTargetProvider10);
            __valueProvider19.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject10);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider20 = __valueTargetProvider10;
            System.Type __propertyProvider20 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver10 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver10.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver10.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver10.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver10.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver10.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver10.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider10.Add(__propertyProvider20, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver10, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider19.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(112, 21)));
            object __object13 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider10).ProvideValue(__valueProvider20);
            __resource9.FontFamily = (string)__object13;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object13, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 112, 21);
            __resource9.SetValue(global::Xamarin.Forms.Button.CornerRadiusProperty, 8);
            __resource9.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 56d);
            __resource9.SetValue(global::Xamarin.Forms.Button.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("20"));
            __mapExtension4.text = "DoPunch";
            object __object14 = __mapExtension4.ProvideValue(null);
            __resource9.Text = (string)__object14;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object14, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 116, 21);
            __referenceExtension3.Name = "this";
            global::Xamarin.Forms.Xaml.ReferenceExtension __parameterProvider11 = __referenceExtension3;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider21 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider11 = __valueProvider21;
            System.Type __propertyProvider21 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters11 = new object[]{
                    __bindingExtension3,
                    __resource9,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider11 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters11, typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Source"), __nameScope1);
            object __targetObject11 = __simpleValueTargetProvider11;
            __valueTargetProvider11.Add(__propertyProvider21, __simpleValueTargetProvider11);
            __valueProvider21.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject11);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider22 = __valueTargetProvider11;
            System.Type __propertyProvider22 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver11 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver11.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver11.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver11.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver11.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver11.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver11.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider11.Add(__propertyProvider22, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver11, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider21.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(117, 21)));
            object __object15 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider11).ProvideValue(__valueProvider22);
            __bindingExtension3.Source = __object15;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object15, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 117, 21);
            __bindingExtension3.Path = "CanPunch";
            global::Xamarin.Forms.BindingBase __binding3 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)(__bindingExtension3)).ProvideValue(null);
            __resource9.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, __binding3);
            __resource9.Clicked += this.BtnDoPunch_Clicked;
            __resource11.Children.Add(__resource9);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource9, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 108, 22);
            __resource10.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            __staticresource9.Key = "nonListViewBottomHeight";
            global::Xamarin.Forms.Xaml.StaticResourceExtension __parameterProvider12 = __staticresource9;
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider23 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueTargetProvider12 = __valueProvider23;
            System.Type __propertyProvider23 = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
            object[] __injectedParameters12 = new object[]{
                    __resource10,
                    __resource11,
                    __resource12,
                    __resource13,
                    this};
            global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider __simpleValueTargetProvider12 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__injectedParameters12, global::Xamarin.Forms.VisualElement.HeightRequestProperty, __nameScope1);
            object __targetObject12 = __simpleValueTargetProvider12;
            __valueTargetProvider12.Add(__propertyProvider23, __simpleValueTargetProvider12);
            __valueProvider23.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __targetObject12);
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider __valueProvider24 = __valueTargetProvider12;
            System.Type __propertyProvider24 = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver __xmlNamespaceResolver12 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            __xmlNamespaceResolver12.Add("", "http://xamarin.com/schemas/2014/forms");
            __xmlNamespaceResolver12.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            __xmlNamespaceResolver12.Add("d", "clr-namespace:BeldaLor.Pages;assembly=BeldaLor");
            __xmlNamespaceResolver12.Add("helpers", "clr-namespace:BeldaLor.Helpers;assembly=BeldaLor");
            __xmlNamespaceResolver12.Add("lb", "clr-namespace:BeldaLor.CustomUIComponents.Inputs");
            __xmlNamespaceResolver12.Add("lv", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
            __valueTargetProvider12.Add(__propertyProvider24, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver12, typeof(VirtualPunchInPunchOutPageWithoutMap).GetTypeInfo().Assembly));
            __valueProvider23.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(122, 21)));
            object __object16 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__parameterProvider12).ProvideValue(__valueProvider24);
            __resource10.HeightRequest = (double)__object16;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__object16, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 122, 21);
            __resource10.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            __resource11.Children.Add(__resource10);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource10, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 120, 22);
            __resource12.Children.Add(__resource11);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource11, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 17, 18);
            __resource13.Children.Add(__resource12);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource12, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 15, 14);
            this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, __resource13);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__resource13, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 13, 10);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new global::System.Uri("Pages\\VirtualPunchInPunchOut\\VirtualPunchInPunchOutPageWithoutMap.xaml", global::System.UriKind.Relative), 2, 2);
        }
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(VirtualPunchInPunchOutPageWithoutMap));
            this.@this = global::Xamarin.Forms.NameScopeExtensions.FindByName<BeldaLor.Pages.ContentPageBase>(this, "this");
            this.lblTime = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblTime");
            this.lblText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblText");
            this.lblTextHeaderList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblTextHeaderList");
            this.boxDivisor = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "boxDivisor");
            this.lstLastRecords = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.ListView.XForms.SfListView>(this, "lstLastRecords");
            this.btnDoPunch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnDoPunch");
        }
        
        private sealed class LastRecordTemplateLoader {
            internal object[] parentValues;
            internal VirtualPunchInPunchOutPageWithoutMap root;
            
            internal object LoadDataTemplate() {
                StackLayout layout = new StackLayout();
                global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(layout, nameScope);
                layout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                layout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new Thickness(20d, 0d));
                
                Label dateLabel = new Label();
                dateLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                dateLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                dateLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                dateLabel.FontFamily = (string)ProvideStaticResource("open-sans-light", Label.FontFamilyProperty, nameScope, 88, 41, dateLabel, layout);
                dateLabel.TextColor = (Color)ProvideStaticResource("SubItemTextColor", Label.TextColorProperty, nameScope, 89, 41, dateLabel, layout);
                dateLabel.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("14"));
                global::Xamarin.Forms.Xaml.BindingExtension dateBinding = new global::Xamarin.Forms.Xaml.BindingExtension();
                dateBinding.Converter = (IValueConverter)ProvideStaticResource("dateConverter", typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Converter"), nameScope, 91, 41, dateBinding, dateLabel, layout);
                dateBinding.ConverterParameter = "date";
                dateBinding.Path = "date";
                dateLabel.SetBinding(Label.TextProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<BindingBase>)dateBinding).ProvideValue(null));
                layout.Children.Add(dateLabel);
                
                Label timeLabel = new Label();
                timeLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                timeLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                timeLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.End);
                timeLabel.FontFamily = (string)ProvideStaticResource("open-sans-light", Label.FontFamilyProperty, nameScope, 97, 41, timeLabel, layout);
                timeLabel.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("14"));
                global::Xamarin.Forms.Xaml.BindingExtension timeBinding = new global::Xamarin.Forms.Xaml.BindingExtension();
                timeBinding.Converter = (IValueConverter)ProvideStaticResource("dateConverter", typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Converter"), nameScope, 99, 41, timeBinding, timeLabel, layout);
                timeBinding.ConverterParameter = "24hourMinute";
                timeBinding.Path = "time";
                timeLabel.SetBinding(Label.TextProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<BindingBase>)timeBinding).ProvideValue(null));
                layout.Children.Add(timeLabel);
                
                return layout;
            }
            
            private object ProvideStaticResource(string key, object property, global::Xamarin.Forms.Internals.INameScope nameScope, int line, int position, params object[] targets) {
                global::Xamarin.Forms.Xaml.StaticResourceExtension extension = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                extension.Key = key;
                object[] objectAndParents = new object[targets.Length + parentValues.Length];
                Array.Copy(targets, 0, objectAndParents, 0, targets.Length);
                Array.Copy(parentValues, 0, objectAndParents, targets.Length, parentValues.Length);
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider valueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(objectAndParents, property, nameScope);
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), valueTargetProvider);
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(line, position)));
                return ((global::Xamarin.Forms.Xaml.IMarkupExtension)extension).ProvideValue(serviceProvider);
            }
        }
    }
}
#pragma warning restore 1591
