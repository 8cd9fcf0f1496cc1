/*
 * Provides a lookup field that shows a selected id and description and, when opened, shows an
 * ApLookupList in a popup. The list is fed either by a server class and context or by a supplied
 * buffer. When the popup closes, a selection is copied back through setValue, which raises
 * apLookupValueChanged for listeners. The list's grid-init event is passed on to this control's
 * own onGridInitBeforeParams subscribers. initialize and finalize follow the IInitializable
 * pattern and cascade to the child content; finalize also detaches every value-changed handler and
 * drops the list and buffer references.
 */
using PelneRix.Buffer;
using PelneRix.Utils;
using PelneRix.BufferRecord;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;

using System.ComponentModel;

namespace BeldaLor.CustomUIComponents.Lookup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApLookup : ContentView, IInitializable
    {
        #region Component controller

        /// <summary>
        /// Occur when the value has been changed.
        /// </summary>
        public event EventHandler<ApLookupValueChangedEventArgs> apLookupValueChanged;

        /// <summary>
        /// Class that provides the lookup items.
        /// </summary>
        public static readonly BindableProperty serverClassProperty =
            BindableProperty.Create("serverClass", typeof(string), typeof(ApLookup), "");
        public string serverClass
        {
            get { return (string)GetValue(serverClassProperty); }
            set { SetValue(serverClassProperty, value); }
        }


        /// <summary>
        /// Context of the lookup source.
        /// </summary>
        public static readonly BindableProperty serverContextProperty =
            BindableProperty.Create("serverContext", typeof(string), typeof(ApLookup), "");
        public string serverContext
        {
            get { return (string)GetValue(serverContextProperty); }
            set { SetValue(serverContextProperty, value); }
        }


        /// <summary>
        /// Header for the lookup.
        /// </summary>
        public static readonly BindableProperty lookupTitleProperty =
            BindableProperty.Create("lookupTitle", typeof(string), typeof(ApLookup), "");
        public string lookupTitle
        {
            get { return (string)GetValue(lookupTitleProperty); }
            set { SetValue(lookupTitleProperty, value); }
        }

        /// <summary>
        /// Buffer field name related to the description.
        /// </summary>
        public static readonly BindableProperty lookupDescriptionFieldProperty =
            BindableProperty.Create("lookupDescriptionField", typeof(string), typeof(ApLookup), "1");
        public string lookupDescriptionField
        {
            get { return (string)GetValue(lookupDescriptionFieldProperty); }
            set { SetValue(lookupDescriptionFieldProperty, value); }
        }

        /// <summary>
        /// Buffer field name related to the id field.
        /// </summary>
        public static readonly BindableProperty lookupIdFieldProperty =
            BindableProperty.Create("lookupIdField", typeof(string), typeof(ApLookup), "0");
        public string lookupIdField
        {
            get { return (string)GetValue(lookupIdFieldProperty); }
            set { SetValue(lookupIdFieldProperty, value); }
        }

        /// <summary>
        /// CdiCampo is passed into each ApLookupList that openLookup creates. The list's grid-init
        /// event hands an int of the same name on to onGridInitBeforeParams.
        /// </summary>
        public int CdiCampo { get; set; }

        /// <summary>
        /// Description assigned to the current selected item ID.
        /// </summary>
        public static readonly BindableProperty lookupDescriptionProperty =
            BindableProperty.Create("lookupDescription", typeof(string), typeof(ApLookup), Translation.getValueFromResource("FillData"));
        public string lookupDescription
        {
            get { return (string)GetValue(lookupDescriptionProperty); }
            set { SetValue(lookupDescriptionProperty, value); }
        }

        /// <summary>
        /// Selected ID for the component.
        /// </summary>
        public static readonly BindableProperty lookupIdProperty =
            BindableProperty.Create("lookupId", typeof(int), typeof(ApLookup), 0);
        /// <summary>
        /// Bindings that write through SetValue skip this setter, so the lookupIdVisible
        /// notification below fires only when the id is set through this property, as clear and
        /// setValue do.
        /// </summary>
        public int lookupId
        {
            get { return (int)GetValue(lookupIdProperty); }
            set
            {
                SetValue(lookupIdProperty, value);
                // lookupIdVisible reads lookupId, so it must be re-notified on every id change or
                // anything bound to it keeps its old visibility.
                OnPropertyChanged("lookupIdVisible");
            }
        }

        /// <summary>
        /// Item id visible into UI.
        /// </summary>
        public static readonly BindableProperty lookupIdVisibleProperty =
            BindableProperty.Create("lookupIdVisible", typeof(bool), typeof(ApLookup), true);
        public bool lookupIdVisible
        {
            // The stored flag only permits showing the id. For example, lookupId 0 with the flag
            // true still gives false, so no id is shown for an empty selection.
            get { return (lookupId > 0 && (bool)GetValue(lookupIdVisibleProperty)); }
            set
            {
                SetValue(lookupIdVisibleProperty, value);
            }
        }

        /// <summary>
        /// Text alignment settings for the description value.
        /// </summary>
        public static readonly BindableProperty descriptionTextAlignmentProperty =
            BindableProperty.Create("descriptionTextAlignment", typeof(TextAlignment), typeof(ApLookup), TextAlignment.Start);
        public TextAlignment descriptionTextAlignment
        {
            get { return (TextAlignment)GetValue(descriptionTextAlignmentProperty); }
            set { SetValue(descriptionTextAlignmentProperty, value); }
        }

        /// <summary>
        /// Full component background color.
        /// </summary>
        public static readonly BindableProperty backgroundColorProperty =
            BindableProperty.Create("backgroundColor", typeof(Color), typeof(ApLookup), Color.Transparent);
        public Color backgroundColor
        {
            get { return (Color)GetValue(backgroundColorProperty); }
            set { SetValue(backgroundColorProperty, value); }
        }

        /// <summary>
        /// Font size for the description value.
        /// </summary>
        public static readonly BindableProperty descriptionTextFontSizeProperty =
            BindableProperty.Create("descriptionTextFontSize", typeof(double), typeof(ApLookup), 18.0);
        public double descriptionTextFontSize
        {
            get { return (double)GetValue(descriptionTextFontSizeProperty); }
            set { SetValue(descriptionTextFontSizeProperty, value); }
        }

        /// <summary>
        /// Text color for the descriptio.
        /// </summary>
        public static readonly BindableProperty descriptionTextColorProperty =
            BindableProperty.Create("descriptionTextColor", typeof(Color), typeof(ApLookup), Color.Black);
        public Color descriptionTextColor
        {
            get { return (Color)GetValue(descriptionTextColorProperty); }
            set { SetValue(descriptionTextColorProperty, value); }
        }

        /// <summary>
        /// Buffer that provides every element on the list
        /// </summary>
        public static readonly BindableProperty listValuesProperty =
            BindableProperty.Create("listValues", typeof(BindableBuffer), typeof(ApLookup));
        public BindableBuffer listValues
        {
            get { return (BindableBuffer)GetValue(listValuesProperty); }
            set { SetValue(listValuesProperty, value); }
        }

        /// <summary>
        /// Settings to show or hide the search box on pop up lookup.
        /// </summary>
        public static readonly BindableProperty showSearchBoxProperty =
            BindableProperty.Create("showSearchBox", typeof(bool), typeof(ApLookup), true);
        public bool showSearchBox
        {
            get { return (bool)GetValue(showSearchBoxProperty); }
            set { SetValue(showSearchBoxProperty, value); }
        }

        /// <summary>
        /// Settings to return if the components has been readonly or not.
        /// </summary>
        public static readonly BindableProperty isReadOnlyProperty =
            BindableProperty.Create("isReadOnly", typeof(bool), typeof(ApLookup), false);
        public bool isReadOnly
        {
            get { return (bool)GetValue(isReadOnlyProperty); }
            set
            {
                SetValue(isReadOnlyProperty, value);
                OnPropertyChanged("isReadOnly");
                // indicatorColor has no bindable property of its own and is computed from
                // isReadOnly, so it is notified here to refresh.
                OnPropertyChanged("indicatorColor");
            }
        }

        public Color indicatorColor
        {
            get
            {
                // The colour comes from the application resources PrimaryColor and DisabledColor
                // and is looked up on each read.
                if (!isReadOnly)
                    return (Color)Application.Current.Resources["PrimaryColor"];
                else
                    return (Color)Application.Current.Resources["DisabledColor"];
            }
        }

        /// <summary>
        /// Settings to show or hide the element at the right side of the lookup component.
        /// </summary>
        public static readonly BindableProperty showActionButtonProperty = BindableProperty.Create("showActionButton", typeof(bool), typeof(ApLookup), true);
        public bool showActionButton
        {
            get { return (bool)GetValue(showActionButtonProperty); }
            set { SetValue(showActionButtonProperty, value); }
        }

        public ApLookup()
        {
            InitializeComponent();
        }

        public void clear(bool propagate = true)
        {
            // Resetting to 0 also makes lookupIdVisible false, since it requires an id above zero.
            lookupId = 0;
            OnPropertyChanged("lookupValue");
            if (propagate)
            {
                // Listeners get id 0 and an empty string, and they are notified before the
                // placeholder description is restored below.
                apLookupValueChanged?.Invoke(this, new ApLookupValueChangedEventArgs(0, string.Empty));
            }
            lookupDescription = LocalizationExtension.getDisplayString("FillData");
        }

        public void setValue(int id, string desc, bool propagate = true)
        {
            lookupDescription = desc;
            // A negative id keeps the current id and changes only the description. For example,
            // with lookupId 5, setValue(-1, "X") leaves 5 and raises the event with (5, "X"). Zero
            // is accepted and stored.
            if (id > -1)
            {
                lookupId = id;
                OnPropertyChanged("lookupValue");
            }
            if (propagate)
            {
                // The event reports lookupId after the update rather than the id argument, so it
                // always sends the id the control now holds.
                apLookupValueChanged?.Invoke(this, new ApLookupValueChangedEventArgs(lookupId, lookupDescription));
            }
        }

        public void setValue(object id, string desc, bool propagate = true)
        {
            // A null id is handled as a clear, with propagate passed through.
            if(id == null)
            {
                clear(propagate);
                return;
            }
            // The description is set before conversion. If Convert.ToInt32 throws, the new
            // description remains while the id stays as it was and no event is raised.
            lookupDescription = desc;
            int lId = -1;
            try
            {
                lId = Convert.ToInt32(id);
                // The int overload sets the description again and decides from the converted value
                // whether the id is stored.
                setValue(lId, desc, propagate);
            }
            catch { }
        }

        #endregion


        #region Screen controller

        public event OnGridInitBufferBeforeParams onGridInitBeforeParams;

        public void openLookup(object pSender)
        {
            // A read-only lookup never opens, so no popup can hand a value back.
            if (isReadOnly) return;

            // The popup is sized from the main page: a page 800 high and 400 wide gives a request
            // of 680 by 380.
            Popup popup = new Popup(pSender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85, WidthRequest = Application.Current.MainPage.Width * 0.95,
                animationType = PopupAnimationType.patSlideFromRight
            };

            // With no listValues, the list loads items through serverClass and serverContext; a
            // supplied buffer takes precedence over them.
            if (listValues == null)
                _apLookupList = new ApLookupList(popup, serverClass, serverContext, lookupTitle.ToUpper(), lookupIdField, lookupDescriptionField,CdiCampo);
            else
                _apLookupList = new ApLookupList(popup, listValues, lookupTitle.ToUpper(), lookupIdField, lookupDescriptionField, CdiCampo);

            _apLookupList.showSearchBox = showSearchBox;
            // A new list is built on every open, so hosts subscribe to onGridInitBeforeParams on
            // this control and this handler passes each list's event on to them.
            _apLookupList.onGridInitBufferBeforeParams += _apLookupList_onGridInitBufferBeforeParams;

            popup.contentTemplate = new DataTemplate(() =>
            {
                // The template returns the list already built above rather than creating a new
                // one.
                return _apLookupList;
            });
            popup.onPopupClose += popupClosing;
            popup.afterPopupClose += popupClosed;

            // The list, then the popup content, are initialized before showPopup is called.
            _apLookupList.initialize();
            App.cascadeInitialize(popup.Content);

            popup.showPopup();
        }

        private void _apLookupList_onGridInitBufferBeforeParams(RPCBuffer pInitBuffer, int CdiCampo)
        {
            // Passes the list's buffer and int on unchanged; with no subscribers the call is
            // skipped.
            onGridInitBeforeParams?.Invoke(pInitBuffer,CdiCampo);
        }

        #endregion


        #region UI controller

        private void btnAction_Clicked(object pSender, EventArgs pE)
        {
            // The button handler only delegates, so the read-only check lives in openLookup.
            openLookup(pSender);
        }

        private void popupClosing(object pSender, EventArgs pE)
        {
            // Reads the selection from the current _apLookupList, which popupClosed sets to null.
            // A value is applied only when the list reports a selection and the control is not
            // read-only, and setValue propagates it, so apLookupValueChanged fires.
            if (_apLookupList.valueWasSelected && !isReadOnly)
            {
                setValue(_apLookupList.valueSelectedId, _apLookupList.valueSelectedDescription);
            }
        }

        /// <summary>
        /// async void lets this serve as an event handler. Any exception, including one from the
        /// awaited tasks, is caught and shown rather than escaping.
        /// </summary>
        private async void popupClosed(object pSender, EventArgs pE)
        {
            try
            {
                // finalize adds any asynchronous cleanup of the list to lEndTasks, and all of it
                // is awaited together.
                List<Task> lEndTasks = new List<Task>();

                _apLookupList.finalize(lEndTasks);
                _apLookupList = null;
                App.cascadeFinalize(_apLookupList, lEndTasks);

                await Task.WhenAll(lEndTasks);
            }
            catch(Exception e)
            {
                ScreenUtils.showException(e);
            }
        }

        #endregion

        /// <summary>
        /// Holds the list for the popup currently open. openLookup replaces it, and popupClosed and
        /// finalize clear it.
        /// </summary>
        ApLookupList _apLookupList;

        public bool initialize()
        {
            if (!initialized)
            {
                // Only a successful cascade marks the control initialized. If it returns false the
                // next call tries again; once it is true, repeated calls return true without doing
                // any work.
                return initialized = App.cascadeInitialize(this.Content);
            }
            return true;
        }

        public void finalize(List<Task> pEndTasks)
        {
            // Finalizing is skipped unless initialize succeeded, and the flag is reset first so a
            // second call does nothing.
            if (!initialized) return;
            initialized = false;

            if (apLookupValueChanged != null)
            {
                // Each subscribed handler is removed from the invocation list one by one, leaving
                // the event with no subscribers, so the control holds no references to its
                // listeners.
                foreach (var lHandler in apLookupValueChanged.GetInvocationList() ?? new Delegate[0])
                {
                    apLookupValueChanged -= (EventHandler<ApLookupValueChangedEventArgs>)lHandler;
                }
            }

            _apLookupList = null;
            // With listValues cleared, a later openLookup uses the server source unless a buffer
            // is assigned again.
            listValues = null;
            // Child components get the same task list, so the caller can await their asynchronous
            // cleanup too.
            App.cascadeFinalize(this.Content, pEndTasks);
        }

        /// <summary>
        /// Only initialize and finalize change this flag.
        /// </summary>
        public bool initialized { get; private set; } = false;
    }
}
