/*
 * A popup lookup control that lists values from either a remote grid or a local buffer, filters
 * remote values by typed text and records the id and description of the row the user picks. The
 * constructor overload chooses the source; initialize then builds or reuses that source, registers
 * "id" and "descr" field macros, binds the list's ItemsSource and wires the search and load-more
 * handlers. Typing builds an RPCBuffer of conditions for the grid's filter, and reaching the list
 * end pages in more remote records. A tapped record, or SelectByIndex, stores the selection and
 * closes the owner popup; finalize unwires everything and queues the grid's terminate task.
 */
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents.DalriNex;
using PelneRix.Utils;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using device = Xamarin.Forms.Device;
using XamarinUtils.BindableBuffer;
using BeldaLor.Pages.PopUp;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.CustomUIComponents.Lookup
{
    /// <summary>
    /// Raised from OnInitBufferBeforeParams with the remote grid's init buffer plus the CdiCampo
    /// value given at construction, so subscribers can write to that buffer.
    /// </summary>
    public delegate void OnGridInitBufferBeforeParams(RPCBuffer pInitBuffer, int pCdiCampo);

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApLookupList : ContentView, IInitializable
    {
        /// <summary>
        /// Local data source. When null the control is in remote mode, which decides the branch
        /// taken in initialize, Count, canLoadMoreItems, loadMoreItems and SelectByIndex.
        /// </summary>
        private BindableBuffer _listValuesBuffer;
        /// <summary>
        /// Remote grid, created only by initializeForRemoteData; it stays null when a local buffer
        /// is used, which makes executeFilter do nothing.
        /// </summary>
        private IDalriNexService _grid;
        /// <summary>
        /// Binding taken from whichever source is active; setListBind applies it to the list.
        /// </summary>
        private Xamarin.Forms.Binding _bind;

        public event OnGridInitBufferBeforeParams onGridInitBufferBeforeParams;

        /// <summary>
        /// Set only by the server-class constructor; used when remoteHandle is 0.
        /// </summary>
        public string serverClass { get; }
        /// <summary>
        /// Set only by the handle constructor; a value above 0 makes initializeForRemoteData attach
        /// to that existing handle instead of serverClass.
        /// </summary>
        public uint remoteHandle { get; }
        public string serverContext { get; }

        public event ItemTappedEventHandler OnSelectItem;

        public string title { get => _title; set { _title = value; OnPropertyChanged(nameof(title)); } }
        public Boolean showSearchBox { get => _showSearchBox; set { _showSearchBox = value; OnPropertyChanged(nameof(showSearchBox)); } }
        public string descriptionField { get; private set; }
        public string idField { get; private set; }
        /// <summary>
        /// Selection results, filled from the tapped record's idField and descriptionField columns.
        /// </summary>
        public int valueSelectedId { get; private set; } = 0;
        public string valueSelectedDescription { get; private set; } = "";
        /// <summary>
        /// Reset to false by initialize and by the close button; true only after a record was
        /// tapped.
        /// </summary>
        public Boolean valueWasSelected { get; private set; }
        public Popup ownerPopupLayout { get; private set; }

        /// <summary>
        /// Maps directly onto the close button's visibility, so hiding it leaves the user only a
        /// record tap to close the popup.
        /// </summary>
        public Boolean CanClose
        {
            get { return btnClosePopup.IsVisible; }
            set { btnClosePopup.IsVisible = value; }
        }

        private string _title = "";
        private Boolean _showSearchBox = true;
        private int _cdiCampo;
        private Command<object> _loadMoreCommand;

        /// <summary>
        /// private constructor with common component initialization parameters. 
        /// </summary>
        private ApLookupList(Popup pOwner, string pTitle, string pIdField, string pDescriptionField, int CdiCampo)
		{
            ownerPopupLayout = pOwner;
            title = pTitle;
            idField = pIdField;
            descriptionField = pDescriptionField;
            _cdiCampo = CdiCampo;

            InitializeComponent();
            // canLoadMoreItems gates the command, so the list only asks for more rows in remote
            // mode while idle and not at end of data.
            _loadMoreCommand = new Command<object>(loadMoreItems, canLoadMoreItems);
		}

        /// <summary>
        /// Constructor that takes values from a remote handle server class and server context.
        /// </summary>
        public ApLookupList(Popup pOwner, string pServerClass, string pServerContext, string pTitle, string pIdField, string pDescriptionField, int CdiCampo) : this(pOwner, pTitle, pIdField, pDescriptionField, CdiCampo)
        {
            serverClass = pServerClass;
            serverContext = pServerContext;
        }

        /// <summary>
        /// Constructor that takes values from a local instance of a remote PER.
        /// </summary>
        public ApLookupList(Popup pOwner, uint pRemoteHandle, string pServerContext, string pTitle, string pIdField = "", string pDescriptionField = "", int CdiCampo = 0) : this(pOwner, String.Empty, pIdField, pDescriptionField, CdiCampo)
        {
            remoteHandle = pRemoteHandle;
            serverContext = pServerContext;
        }

        /// <summary>
        /// Constructor to use a local buffer as values data source.
        /// </summary>
        public ApLookupList(Popup pOwner, BindableBuffer pListValuesBuffer, string pTitle, string pIdField, string pDescriptionField, int CdiCampo) : this(pOwner, pTitle, pIdField, pDescriptionField, CdiCampo)
        {
            // Accepts an empty buffer or one with at least two fields; null, or a non-empty buffer
            // with a single field, throws ArgumentException.
            if (pListValuesBuffer != null && (pListValuesBuffer.recordCount.Equals(0) || pListValuesBuffer.fieldCount > 1))
            {
                _listValuesBuffer = pListValuesBuffer;
            }
            else
                throw new System.ArgumentException("Invalid buffer for pListValuesBuffer parameter");
        }

        /// <summary>
        /// Execute data filtering on ApLookupList using Remote Model requests to server.
        /// </summary>
        private void executeFilter(RPCBuffer pBuffer)
        {
            // Use BeginInvokeOnMainThread to avoid a cross-thread generated exception when debugging.
            device.BeginInvokeOnMainThread(
                async () =>
                {
                    // A filter arriving while not initialized, in local mode or while the list is
                    // busy is dropped, not queued, so fast typing can skip intermediate texts.
                    if (initialized && _grid != null && !lstLookupContent.IsBusy)
                    {
                        lstLookupContent.IsBusy = true;
                        busyIndicator.IsBusy = true;
                        try
                        {
                            (bool success, string exc) = await _grid.filter(pBuffer, true).ConfigureAwait(true);
                            // Only a failure that carries a message shows the error and skips the
                            // refresh; the finally block still clears every busy flag.
                            if (!success && exc != null)
                            {
                                ScreenUtils.showException(exc);
                                return;
                            }
                            lstLookupContent.RefreshView();
                        }
                        finally
                        {
                            lstLookupContent.IsBusy = false;
                            busyIndicator.IsBusy = false;
                            busyIndicator.IsVisible = false;
                        }
                    }
                });
        }

        /// <summary>
		/// Remove search field buffer and refresh grid.
		/// </summary>
		private void srcSearch_btnClearTapped(object pSender, EventArgs pE)
        {
            // An empty buffer carries no conditions, so the grid is filtered back to all records.
            executeFilter(new RPCBuffer());
        }

        /// <summary>
        /// Execute search of text entered in searcher box, along with the general macro search
        /// field if it has been setup before.
        /// </summary>
        private void srcSearch_textTyped(object pSender, TextChangedEventArgs pE)
        {
            // Each condition is written as three pairs: a true-flagged 0 then a field index, a
            // true-flagged 1 then a code, a true-flagged 2 then the value.
            RPCBuffer vBuffer = new RPCBuffer();
            if (!String.IsNullOrWhiteSpace(pE.NewTextValue))
            {
                int vField;
                string vSearchTextTrimed = pE.NewTextValue.Trim();

                vBuffer.writeIntField(true, 0);
                // TryParse sets vField to 0 on failure, so a non-numeric descriptionField searches
                // field 1; "3" searches field 3.
                if (!Int32.TryParse(descriptionField, out vField))
                    vField++;
                vBuffer.writeIntField(false, vField);
                vBuffer.writeIntField(true, 1);

                vBuffer.writeIntField(false, 12);

                vBuffer.writeIntField(true, 2);
                // Trimmed text is wrapped in asterisks, e.g. "  abc " becomes "*abc*".
                vBuffer.writeStringField(false, "*" + vSearchTextTrimed + "*");

                // Numeric text adds a second condition matching the id field against the raw text,
                // joined to the first by the true-flagged 1 and code 11 pair.
                if (Int32.TryParse(vSearchTextTrimed, out int vNumericSearchText))
                {
                    vBuffer.writeIntField(true, 1);
                    vBuffer.writeIntField(false, 11);

                    vBuffer.writeIntField(true, 0);
                    // A non-numeric idField leaves vField at 0 here, with no increment.
                    Int32.TryParse(idField, out vField);
                    vBuffer.writeIntField(false, vField);
                    vBuffer.writeIntField(true, 1);

                    vBuffer.writeIntField(false, 8);

                    vBuffer.writeIntField(true, 2);
                    vBuffer.writeStringField(false, vSearchTextTrimed);
                }
            }
            // Whitespace-only text sends an empty buffer, behaving like the clear button.
            executeFilter(vBuffer);
        }

        /// <summary>
        /// Assign binding to use with lstLookupContent.ItemsSource
        /// </summary>
        private void setListBind()
        {
            lstLookupContent.SetBinding(SfListView.ItemsSourceProperty, _bind);
        }
        private bool initializeForRemoteData()
        {
            // maxPage 40 is set only on the server-class branch; the handle branch keeps the
            // grid's own page size.
            _grid = remoteHandle > 0 ? new DalriNexRemote(App.client, remoteHandle, serverContext) : new DalriNexRemote(App.client, serverClass, serverContext) { maxPage = 40 };
            ((DalriNexRemote)_grid).onInitBufferBeforeParams += OnInitBufferBeforeParams;

            (bool success, string exc) = _grid.initialize(true).Result;
            // The .Result above blocks the calling thread until the grid finishes initializing; on
            // failure _bind stays null and the list is never bound.
            if (!success)
            {
                ScreenUtils.showException(exc);
                return false;
            }
			
			_bind = _grid.recordsData.getNewXamlBinding();
			
            // An empty idField defaults to column "0".
            if (String.IsNullOrEmpty(idField))
                idField = "0";
            _grid.recordsData.addFieldMacro("id", idField);

            // Picks the first dtString column; if none exists descriptionField stays empty and is
            // registered as the "descr" macro as is.
            if (String.IsNullOrEmpty(descriptionField))
            {
                // Description field not specified, automatic mode tries to find first suitable string field:
                for (int i = 0; i < _grid.recordsData.fieldCount; i++)
                {
                    if (_grid.recordsData.fieldType[i] == RPCFieldType.dtString)
                    {
                        descriptionField = i.ToString();
                        break;
                    }
                }
            }
            _grid.recordsData.addFieldMacro("descr", descriptionField);

            // List updates run on the main thread and clear the busy flags initialize set.
            device.BeginInvokeOnMainThread(() =>
            {
                setListBind();
                lstLookupContent.RefreshView();
                lstLookupContent.IsBusy = false;
                busyIndicator.IsBusy = false;
                busyIndicator.IsVisible = false;
            });
            return true;
        }

        private void initializeForLocalData()
        {
            // Local mode registers the field names exactly as given, without the defaults remote
            // mode applies.
            _listValuesBuffer.addFieldMacro("id", idField);
            _listValuesBuffer.addFieldMacro("descr", descriptionField);
			_bind = _listValuesBuffer.getNewXamlBinding();

            device.BeginInvokeOnMainThread(() =>
            {
                setListBind();
                lstLookupContent.RefreshView();
                lstLookupContent.IsBusy = false;
                busyIndicator.IsBusy = false;
                busyIndicator.IsVisible = false;
            });
        }

        public bool initialize()
        {
            // Repeat calls return true without rebuilding; only finalize clears the flag.
            if (initialized)
                return true;

            // Set before the source is built; remote mode then overwrites it with the
            // initialization result.
            initialized = true;
            valueWasSelected = false;

            lstLookupContent.IsBusy = true;
            busyIndicator.IsBusy = true;

            if (_listValuesBuffer is null)
                initialized = initializeForRemoteData();
            else
                initializeForLocalData();

            // The list passes itself as the command parameter, which loadMoreItems requires to be
            // an SfListView.
            lstLookupContent.LoadMoreCommandParameter = lstLookupContent;
            lstLookupContent.LoadMoreCommand = _loadMoreCommand;
            srcSearch.textTyped += srcSearch_textTyped;
            srcSearch.btnClearTapped += srcSearch_btnClearTapped;
            // Child content is cascade-initialized even if remote initialization failed; the
            // result is true only when both succeed.
            return initialized = App.cascadeInitialize(Content) && initialized;
        }

        public void finalize(List<Task> pEndTasks)
        {
            // Does nothing unless initialized, so a second call is harmless.
            if (initialized)
			{
                initialized = false;

                Parent = null;
                lstLookupContent.RemoveBinding(SfListView.ItemsSourceProperty);
                lstLookupContent.ItemTapped -= lstLookupContent_ItemTapped;
                lstLookupContent.ScrollStateChanged -= lstLookupContent_ScrollStateChanged;
				lstLookupContent.ItemsSource = null;
                lstLookupContent.LoadMoreCommand = null;
				_loadMoreCommand = null;

                // The grid's terminate task is appended to the caller's list rather than awaited
                // here, so the caller can await all end tasks together.
                if (_grid != null && _grid.remoteHandle.isValidRemoteHandle())
                    pEndTasks.Add(_grid.terminate());

                // Clears the search text and drops focus only when the search box is shown.
                if (srcSearch.IsVisible)
                {
                    srcSearch.text = "";
                    srcSearch.unfocus();
                }
                srcSearch.finalize(pEndTasks);

                App.cascadeFinalize(Content, pEndTasks);
            }
        }
		
		public bool initialized { get; private set; }

        void lstLookupContent_ItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            // Header, footer and other non-record items are ignored.
            if (pE.ItemType == ItemType.Record)
            {
                DictionaryWrapper vDictionaryWrapper;
                BindableRecord vBindableRecord;
                RPCRecord vRPCRecord;
				
				// Items come either as DictionaryWrapper, whose owning BindableRecord is read, or
				// as raw RPCRecord; both read the idField and descriptionField columns.
				if ((vDictionaryWrapper = pE.ItemData as DictionaryWrapper) != null)
                {
					vBindableRecord = vDictionaryWrapper.recordOwner;
					valueSelectedId = vBindableRecord[idField].asInteger;
					valueSelectedDescription = vBindableRecord[descriptionField].asString;
					valueWasSelected = true;

                    // OnSelectItem fires after the selection values are stored and before the
                    // popup closes, so handlers can read them.
                    OnSelectItem?.Invoke(pSender, pE);
                    ownerPopupLayout?.closePopup();
                }
                else if ((vRPCRecord = pE.ItemData as RPCRecord) != null)
                {
					valueSelectedId = vRPCRecord[idField].asInteger;
					valueSelectedDescription = vRPCRecord[descriptionField].asString;
					valueWasSelected = true;

					OnSelectItem?.Invoke(pSender, pE);
                    ownerPopupLayout?.closePopup();
				}
                else
                {
                    ScreenUtils.showException("Invalid buffer instance.");
                }
            }
        }

        void btnClosePopup_Tapped(object pSender, EventArgs pE)
        {
            // Closing without a tap marks the result as not selected, though the previous id and
            // description are kept.
            valueWasSelected = false;
            ownerPopupLayout?.closePopup();
        }

        /// <summary>
        /// Counts records in the active source; in remote mode that is the records loaded so far.
        /// </summary>
        public int Count => (_listValuesBuffer is null ? _grid.recordsData.recordCount : _listValuesBuffer.recordCount);

        private bool canLoadMoreItems(object pObj)
        {
            return initialized && _listValuesBuffer is null && !lstLookupContent.IsBusy && !_grid.eof;
        }
        private void loadMoreItems(object pObj)
        {
            if (_listValuesBuffer is null)
            {
                device.BeginInvokeOnMainThread(
                    async () =>
                    {
                        if (initialized)
                        {
                            // Shares the IsBusy flag with executeFilter, so a page load and a
                            // filter never overlap.
                            if (pObj is SfListView listView && !listView.IsBusy)
                            {
                                listView.IsBusy = true;
                                bool success;
                                string exc;
                                try
                                {
                                    (success, exc) = await _grid.getNextRecord(true);
                                }
                                finally
                                {
                                    listView.IsBusy = false;
                                }
                                // Only a failure with a message is reported; otherwise the list
                                // refreshes to show the appended records.
                                if (!success && exc != null)
                                    ScreenUtils.showException(exc);
                                else
                                    listView.RefreshView();
                            }
                        }
                    });
            }
        }

        public void SelectByIndex(int index)
        {
            // Picks the same source the list is bound to; an empty source makes the call do
            // nothing.
            BindableBuffer vSourceBuffer = (_listValuesBuffer is null ? _grid.recordsData : _listValuesBuffer);

            if (vSourceBuffer.recordCount > 0)
            {
                lstLookupContent.SelectedItem = vSourceBuffer.getBindableRecord(index);
                // Passes the buffer's currentRecord as the tapped item, so the selection stored is
                // whichever record the buffer reports as current after getBindableRecord.
                lstLookupContent_ItemTapped(this, new ItemTappedEventArgs(ItemType.Record, vSourceBuffer.currentRecord, new Point()));
            }
        }

        void lstLookupContent_ScrollStateChanged(object pSender, ScrollStateChangedEventArgs pE)
        {
            // Scrolling drops focus from the search box when it is shown.
            if (srcSearch.IsVisible)
                srcSearch.unfocus();
        }

        private void OnInitBufferBeforeParams(RPCBuffer pInitBuffer)
        {
            // Bridges the grid's event to the public one, adding the CdiCampo stored at
            // construction.
            onGridInitBufferBeforeParams?.Invoke(pInitBuffer, _cdiCampo);
        }

        public VisualElement getTitleElement()
        {
            // Exposes the title label so callers can position or style it.
            return lblTitulo;
        }
    }
}
