/*
 * Drives a remote single-record data provider through an RPC client. Initialization sends one
 * batch of requests. Their replies fill headersData with one row per server field (type and
 * literal data, lookups, groups, relations), and setupRecordsData then lays out the recordsData
 * columns, adding per-language and lookup-description columns. Fetches send the locate transaction
 * with a direction code or keys, and the returned rows and null flags fill recordsData and
 * nullFieldStatus. Editing is a state machine: newRecord or updateRecord append an edit record,
 * postRecord serialises it into the insert or update transaction (optionally as a pre-consistency
 * check), and cancelEdit or a successful post removes it. The headersData cursor is shared state:
 * lookups such as findHeaderByFieldName move it, and callers read the current header afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using PelneRix.Client;
using PelneRix.Buffer;
using PelneRix.Utils;

using static PelneRix.Buffer.RPCBuffer;
using static PelneRix.Buffer.DateTimeExtension;
using static PelneRix.Buffer.RPCFieldTypeExtensions;
using static PelneRix.Utils.EnumUtils;
using PelneRix.BufferRecord;

namespace PelneRix.RemoteComponents.ApProvider
{
    /// <summary>
    /// Holds the header table, the single-record data, the transaction list and the edit state for
    /// one remote object. The base class runs the request/reply cycles, and the overrides below
    /// supply their buffers and interpret their replies.
    /// </summary>
    public class ApProviderRemote : RemoteDataComponent, IApProviderService, IRemoteDataComponentService, IRemoteBaseComponentService
    {
        /// <summary>
        /// One lookup parameter. paramValue is a headersData position that GetLookupFilter and
        /// AddNewBufParametros jump to in order to read that field's type and current value.
        /// paramName is the text read three columns after the value in the parameter row.
        /// </summary>
        public class stLookupParametros
        {
            public string paramName;
            public int paramValue;
        }

        #region Private constants
        /// <summary>
        /// Direction codes that setupFetchRecordRequest writes as the second record of a locate
        /// request. REFRESH_DATA is the code for RecordDirection.RefreshAll.
        /// </summary>
        private const int FIRST_RECORD = 0;
        private const int NEXT_RECORD = 1;
        private const int PRIOR_RECORD = -1;
        private const int LAST_RECORD = 9;
        private const int REFRESH_DATA = -2;
        /// <summary>
        /// Names written as the first field of the parameter records built by AddNewBufParametros.
        /// Each name after the first is followed by a 0 and then its value.
        /// </summary>
        private const string ASSIGNED_NEW_BUFFER = "AssignedNewBuffer";
        private const string FOCUSED_PARAM_ID = "pFocusedEmployee";
        private const string ACTIVECOUNTRY_PARAM_ID = "pActiveCountry";
        private const string EDIT_TYPE_PARAM_ID = "pEditType";
        private const string TRN_EDIT_TYPE_PARAM_ID = "pTransactionEditType";
        private const int TRN_EDIT_TYPE_INSERT = 30841;

        /// <summary>
        /// Tallario type codes for which setupBlobFetchRequest writes true in its boolean
        /// parameter.
        /// </summary>
        private const int GRAPHIC_FILE_TYPE = 15;
        private const int BINARY_STORE_FILE_TYPE = 17;
        private const int MODEL_FILE_TYPE = 18;

        /// <summary>
        /// Message codes that are either sent as request messages or compared with the message of
        /// each reply to choose how a response is handled.
        /// </summary>
        private const UInt32 MSG_READY = 1879052288u;
        private const UInt32 MSG_INIT_ERROR = 1879052289u;
        private const UInt32 MSG_INIT_WARNING = 1879052290u;
        private const UInt32 MSG_FINISH = 1879052291u;
        private const UInt32 MSG_AGAIN = 1879052292u;
        private const UInt32 MSG_NO_RECORD = 1879052293u;
        private const UInt32 MSG_LITERALS = 1879052294u;
        private const UInt32 MSG_TYPES = 1879052295u;
        private const UInt32 MSG_DELETED = 1879052297u;
        private const UInt32 MSG_INSERTED = 1879052298u;
        private const UInt32 MSG_UPDATED = 1879052299u;
        private const UInt32 MSG_DELETE_FAILED = 1879052300u;
        private const UInt32 MSG_INSERT_FAILED = 1879052301u;
        private const UInt32 MSG_UPDATE_FAILED = 1879052302u;
        private const UInt32 MSG_NOT_FOUND = 1879052303u;
        private const UInt32 MSG_BLOB_FETCH = 1879052304u;
        private const UInt32 MSG_TABLE_CONTENTS = 1879052305u;
        private const UInt32 MSG_AUX_FINISH = 1879052306u;
        private const UInt32 MSG_MULTI_RETURN = 1879052307u;
        private const UInt32 MSG_ACCESS_DENIED = 1879052308u;
        private const UInt32 MSG_ASSIGN_PROPS = 1879052315u;
        private const UInt32 MSG_ACK = 1879052316u;
        private const UInt32 MSG_HAS_RELATION = 1879052317u;
        private const UInt32 MSG_INIT_INFO = 1879052318u;
        private const UInt32 MSG_APPLICATION = 1879052331u;
        private const UInt32 MSG_FORM_RETURN = 1879052332u;
        private const UInt32 MSG_GET_LOOKUP_PARAMS = 1879052353u;
        private const UInt32 MSG_PRE_CONSISTENCY = 1879052355u;
        private const UInt32 MSG_LANGUAGES = 1879052356u;
        private const UInt32 MSG_ALLOW_NULL = 1879052372u;
        private const UInt32 MSG_PRE_CONSISTENCY_RETURN = 1879052374u;
        private const UInt32 MSG_GET_OBSERVATION = 1879052379u;
        private const UInt32 MSG_READ_FLEX_HANDLE = 1879056441u;
        private const UInt32 MSG_RETURN = 1879085056u;
        private const UInt32 MSG_RETURN_ERROR = 1879085057u;
        private const UInt32 MSG_WORKFLOW_CANCEL = 1879085060u;
        private const UInt32 MSG_TRANSACTIONS = 1879085063u;
        private const UInt32 MSG_DEBUG = 1879121925u;
        private const UInt32 MSG_CEP_SEARCH = 1879126021u;
        private const UInt32 MSG_DIALOG_RESULT = 1879375882u;

        /// <summary>
        /// Lookup parameter lists keyed by the index of the type-buffer record they belong to.
        /// GetLookupParameters fills them during buildHeadersData, buildHeadersData clears them
        /// first, and GetLookupFilter reads them.
        /// </summary>
        public Dictionary<int, List<stLookupParametros>> LookupParametrosDictionary { get; } = new Dictionary<int, List<stLookupParametros>>();
        /// <summary>
        /// Backing fields for allowNullFields and writeNullStatus. The allow-null reply sets the
        /// first one during initialization.
        /// </summary>
        private bool _allowNullFields;
        private bool _writeNullStatus;
        #endregion

        /// <summary>
        /// Marks customTransactionId as unset. postInsert and postUpdate then fall back to the
        /// ttInsert or ttUpdate transaction's own id.
        /// </summary>
        private const UInt32 INVALID_TRANSACTION_ID = UInt32.MaxValue;

        private const int INIT = 0;
        private const int UPPER_CASE = 1;
        private const int LITERAL = 2;
        private const int TYPE = 3;
        private const int TRANSACTION = 4;
        private const int LANGUAGE = 5;
        private const int HAS_RELATION = 6;
        private const int ALLOW_NULL = 7;

        /// <summary>
        /// Set from the application reply in handleInitializeReturn before buildHeaders runs, so
        /// buildHeadersData can already rewrite '@' to '!' in masks.
        /// </summary>
        public bool upperCaseOnly { get; private set; }

        /// <summary>
        /// Transactions sorted by group, then order, then type. The two maps below are filled in
        /// this sorted order.
        /// </summary>
        private List<TransactionItem> _transactions = new List<TransactionItem>();
        public IReadOnlyList<TransactionItem> transactions => _transactions;

        /// <summary>
        /// Lookup maps that keep only the first transaction per id and per type after sorting. The
        /// fetch, insert, update and delete paths find their transaction through
        /// transactionsByType.
        /// </summary>
        protected Dictionary<UInt32, TransactionItem> transactionsById { get; } = new Dictionary<uint, TransactionItem>();
        protected Dictionary<TransactionType, TransactionItem> transactionsByType { get; } = new Dictionary<TransactionType, TransactionItem>();

        private List<LanguageItem> _languageList = new List<LanguageItem>();
        public IReadOnlyList<LanguageItem> languageList => _languageList;

        private List<FieldGroup> _groupList = new List<FieldGroup>();
        public IReadOnlyList<FieldGroup> groupList => _groupList;

        /// <summary>
        /// Keys of the record being edited or just posted. postRecord uses them to locate the
        /// record after success, and postInsert or postUpdate may replace them with keys returned
        /// by the server.
        /// </summary>
        private object[] _keys;
        /// <summary>
        /// _editRecord is the record appended to recordsData in insert or update state. _origRecord
        /// is the record an update started from (null for inserts), and postUpdate compares the two
        /// field by field to decide what to send.
        /// </summary>
        private RPCRecord _editRecord;
        private RPCRecord _origRecord;

        /// <summary>
        /// Workflow context. The parent and form ids head the initialization buffer.
        /// workflowEntryId is -1 until set and is sent in fetch (by inspectors), update, delete and
        /// blob requests.
        /// </summary>
        public int workflowFormId { get; protected set; }
        public int workflowParentId { get; protected set; }
        public int workflowEntryId { get; protected set; } = -1;
        public bool renderOverriddenValues { get; protected set; }

        /// <summary>
        /// Checked by newRecord before any state change. Setting it goes through setProperty so
        /// bound views are notified.
        /// </summary>
        private bool _canInsert = true;
        public bool canInsert {
            get { return _canInsert; }
            set {
                setProperty(ref _canInsert, value);
            }
        }

        /// <summary>
        /// Checked by updateRecord. Only this class or subclasses can change it.
        /// </summary>
        private bool _canUpdate = true;
        public bool canUpdate {
            get { return _canUpdate; }
            protected set {
                setProperty(ref _canUpdate, value);
            }
        }

        /// <summary>
        /// Checked by deleteRecord before the delete transaction is looked up.
        /// </summary>
        private bool _canDelete = true;
        public bool canDelete {
            get { return _canDelete; }
            protected set {
                setProperty(ref _canDelete, value);
            }
        }

        public bool allowNullFields {
            get {
                return _allowNullFields;
            }
            protected set {
                setProperty(ref _allowNullFields, value);
            }
        }

        /// <summary>
        /// True when the server allows nulls, when null status was requested through the setter, or
        /// when the provider is a workflow inspector. When true, insert and update buffers carry a
        /// null flag after each value, and a fetch treats returned row 1 as null flags.
        /// </summary>
        public bool writeNullStatus {
            get {
                return allowNullFields || _writeNullStatus || isWorkflowInspector;
            }
            set {
                setProperty(ref _writeNullStatus, value);
            }
        }

        /// <summary>
        /// Subclasses return true so that fetch, update and delete send workflowEntryId instead of
        /// 0 or -1, and so that writeNullStatus is forced on.
        /// </summary>
        protected virtual bool isWorkflowInspector {
            get {
                return false;
            }
        }

        /// <summary>
        /// Bindable descriptors for canChangeData and navigating. The values come from state, and
        /// the state setter raises their change notifications.
        /// </summary>
        public static readonly BindableProperty canChangeDataProperty = BindableProperty.Create(
            nameof(canChangeData),
            typeof(bool),
            typeof(ApProviderRemote),
            false);

        public static readonly BindableProperty navigatingProperty = BindableProperty.Create(
            nameof(navigating),
            typeof(bool),
            typeof(ApProviderRemote),
            false);

        /// <summary>
        /// Null flag per recordsData column, keyed by field name and including _LANG_ and
        /// _DESCRIPTION columns. setupRecordsData adds every key as false. The posting code indexes
        /// it directly, so a field name missing from it throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, bool> nullFieldStatus { get; } = new Dictionary<string, bool>();

        /// <summary>
        /// Starts as dsNotInitiated. Initialization moves it to dsEmpty, a fetch to dsBrowse,
        /// newRecord and updateRecord to dsInsert and dsUpdate, and posting or cancelling back to
        /// dsBrowse or dsEmpty.
        /// </summary>
        private ProviderState _state = ProviderState.dsNotInitiated;
        public ProviderState state {
            get {
                return _state;
            }
            // The two extra notifications keep bindings in step, because canChangeData and
            // navigating are derived from state and have no setters of their own.
            private set {
                setProperty(ref _state, value);

                onPropertyChanged(nameof(canChangeData));
                onPropertyChanged(nameof(navigating));
            }
        }

        /// <summary>
        /// While it holds a valid id, postInsert and postUpdate send that transaction instead of
        /// the standard one, and postUpdate skips its no-change shortcut. A successful postRecord
        /// resets it.
        /// </summary>
        public uint customTransactionId { get; private set; } = INVALID_TRANSACTION_ID;

        /// <summary>
        /// When DateTimeExtension.isNotNull reports a value, postUpdate appends a record holding
        /// 999999 followed by this date.
        /// </summary>
        public DateTime effectiveHistoryDate { get; set; }
        /// <summary>
        /// True only in insert or update state. navigating is its negation, so it is true in every
        /// other state, including dsNotInitiated.
        /// </summary>
        public bool canChangeData => state == ProviderState.dsInsert || state == ProviderState.dsUpdate;

        public bool navigating => !canChangeData;

        /// <summary>
        /// Emptied by clearData.
        /// </summary>
        private readonly RPCBuffer _recordsCache = new RPCBuffer();
        /// <summary>
        /// Snapshot of nullFieldStatus taken by updateRecord. postUpdate sends a field whose null
        /// flag differs from this snapshot even when its value is unchanged.
        /// </summary>
        private readonly Dictionary<string, bool> _origNullValues = new Dictionary<string, bool>();

        /// <summary>
        /// A field present in dirtyFieldStatus overrides the computed null flag: a true entry makes
        /// nullFieldStatus false. The two pre-consistency maps hold, per field name, the inverted
        /// second column of each reply row from postInsert's pre-consistency path.
        /// </summary>
        public Dictionary<string, bool> dirtyFieldStatus { get; set; } = new Dictionary<string, bool>();
        public Dictionary<string, bool> FieldsModifiedByPreConsistency { get; set; } = new Dictionary<string, bool>();
        public Dictionary<string, bool> FieldsModifiedByPrePreConsistency { get; set; } = new Dictionary<string, bool>();

        #region Constructors
        /// <summary>
        /// Defines the 24 headersData columns by position. Other methods read them by name, and
        /// providerHeaderRealIndex (position 17) is filled later by setupRecordsData.
        /// </summary>
        public ApProviderRemote(IRPCClientService pClient, string pClassname, string pContext)
            : base(pClient, pClassname, pContext) {
            headersData.setFieldNameAndType(0, "providerHeaderFieldName", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(1, "providerHeaderFieldId", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(2, "providerHeaderFieldCaption", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(3, "providerHeaderDataType", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(4, "providerHeaderSize", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(5, "providerHeaderDecimal", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(6, "providerHeaderRequired", RPCFieldType.dtBoolean, null);
            headersData.setFieldNameAndType(7, "providerHeaderReadOnly", RPCFieldType.dtBoolean, null);
            headersData.setFieldNameAndType(8, "providerHeaderLangId", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(9, "providerHeaderGroupId", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(10, "providerHeaderGroupCaption", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(11, "providerHeaderKeyIndex", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(12, "providerHeaderMask", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(13, "providerHeaderLookupName", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(14, "providerHeaderHint", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(15, "providerHeaderHelp", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(16, "providerHeaderDefaultValue", RPCFieldType.dtVariant, null);
            headersData.setFieldNameAndType(17, "providerHeaderRealIndex", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(18, "providerHeaderVisible", RPCFieldType.dtBoolean, null);
            headersData.setFieldNameAndType(19, "providerHeaderHasRelation", RPCFieldType.dtBoolean, null);
            headersData.setFieldNameAndType(20, "providerHeaderDefaultUpdateValue", RPCFieldType.dtVariant, null);
            headersData.setFieldNameAndType(21, "providerHeaderIsConditioner", RPCFieldType.dtBoolean, null);
            headersData.setFieldNameAndType(22, "providerHeaderConditionedBy", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(23, "providerHeaderBaseForCep", RPCFieldType.dtBoolean, null);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Writes the current record's values of a lookup's parameter fields into buff, then
        /// appends the named parameter records. It finds the header whose field id equals CdiCampo
        /// and uses that header's position as the dictionary key. If no header matches, the key is
        /// -1 and nothing is written. The first value written starts a new record (Count == 0) and
        /// the rest are appended to it, so all values share one record. Blob, byte array, object
        /// and variant parameters write nothing and do not advance Count.
        /// </summary>
        public void GetLookupFilter(RPCBuffer buff, int CdiCampo)
        {
            int Count = 0;
            int iRecNo = headersData.recNo;
            try
            {
                // Linear scan from the first header. The break leaves lookupID and lookupName set
                // to the first match.
                headersData.first();
                int lookupID = -1;
                Count = 0;
                string lookupName = "";
                List<stLookupParametros> LookupParam = new List<stLookupParametros>();
                while (headersData.eof == false)
                {
                    if (headersData.fieldAsInt["providerHeaderFieldId"] == CdiCampo)
                    {
                        lookupID = headersData.recNo;
                        lookupName = headersData.fieldAsString["providerHeaderLookupName"];
                        break;
                    }
                    headersData.next();
                }
                // TryGetValue replaces the empty list created above, or sets it to null when no
                // entry exists. In that case nothing more is written.
                if (LookupParametrosDictionary.TryGetValue(lookupID, out LookupParam))
                {
                    LookupParam.ForEach(delegate (stLookupParametros paramObj)
                    {
                        // paramValue is a header position. Jumping there gives the parameter
                        // field's type and its real column in recordsData.
                        headersData.jumpTo(paramObj.paramValue);
                        var FieldType = RPCBuffer.tallarioToRpcFieldType(headersData.fieldAsInt["providerHeaderDataType"]);
                        int idx = headersData.fieldAsInt["providerHeaderRealIndex"];
                        switch (FieldType)
                        {

                            case RPCFieldType.dtInteger:
                            case RPCFieldType.dtWord:
                            case RPCFieldType.dtByte:
                                buff.writeIntField(Count == 0, recordsData.fieldAsInt[idx]);
                                Count++;
                                break;
                            case RPCFieldType.dtExtended:
                            case RPCFieldType.dtCurrency:
                                buff.writeFloatField(Count == 0, recordsData.fieldAsFloat[idx]);
                                Count++;
                                break;
                            case RPCFieldType.dtString:
                                buff.writeStringField(Count == 0, recordsData.fieldAsString[idx]);
                                Count++;
                                break;
                            case RPCFieldType.dtDateTime:
                            case RPCFieldType.dtDate:
                            case RPCFieldType.dtTime:
                                buff.writeDateTimeField(Count == 0, recordsData.fieldAsDateTime[idx]);
                                Count++;
                                break;
                            case RPCFieldType.dtBoolean:
                                buff.writeBoolField(Count == 0, recordsData.fieldAsBool[idx]);
                                Count++;
                                break;
                            case RPCFieldType.dtBlob:
                                break;
                            case RPCFieldType.dtByteArray:
                                break;
                            case RPCFieldType.dtObject:
                                break;
                            case RPCFieldType.dtVariant:
                                break;
                            default:
                                break;
                        }
                    });
                    AddNewBufParametros(buff, lookupName, LookupParam);
                }
            }
            finally
            {
                // Restores the header cursor that the scan and each jumpTo moved, so callers still
                // see their own current header.
                headersData.jumpTo(iRecNo);
            }
        }

        /// <summary>
        /// Appends records to buff in this order: the AssignedNewBuffer/lookup-name pair, then four
        /// fixed parameters as name, 0, value (focused 0, client.idCountry, workflowFormId and
        /// TRN_EDIT_TYPE_INSERT), then one record per lookup parameter. For example, a string
        /// parameter field CODE with id 12 and current value "A" gives the record CODE, 12, "A",
        /// while a blob parameter gives only CODE, 12. The header cursor is left on the last
        /// parameter.
        /// </summary>
        private void AddNewBufParametros(RPCBuffer buff, string RemoteObj, List<stLookupParametros> parametersList)
        {
            buff.writeStringField(true, ASSIGNED_NEW_BUFFER);
            buff.writeStringField(false, RemoteObj);            
            buff.writeStringField(true, FOCUSED_PARAM_ID);
            buff.writeIntField(false, 0);
            buff.writeIntField(false, 0);
            buff.writeStringField(true, ACTIVECOUNTRY_PARAM_ID);
            buff.writeIntField(false, 0);
            buff.writeIntField(false, client.idCountry);
            buff.writeStringField(true, EDIT_TYPE_PARAM_ID);
            buff.writeIntField(false, 0);
            buff.writeIntField(false, workflowFormId);
            buff.writeStringField(true, TRN_EDIT_TYPE_PARAM_ID);
            buff.writeIntField(false, 0);
            buff.writeIntField(false, TRN_EDIT_TYPE_INSERT);

            parametersList.ForEach(delegate (stLookupParametros paramObj)
            {
                headersData.jumpTo(paramObj.paramValue);
                var FieldType = RPCBuffer.tallarioToRpcFieldType(headersData.fieldAsInt["providerHeaderDataType"]);
                int idx = headersData.fieldAsInt["providerHeaderRealIndex"];
                buff.writeStringField(true, headersData.fieldAsString["providerHeaderFieldName"]);
                buff.writeIntField(false, headersData.fieldAsInt["providerHeaderFieldId"]);
                switch (FieldType)
                {

                    case RPCFieldType.dtInteger:
                    case RPCFieldType.dtWord:
                    case RPCFieldType.dtByte:
                        buff.writeIntField(false, recordsData.fieldAsInt[idx]);
                        break;
                    case RPCFieldType.dtExtended:
                    case RPCFieldType.dtCurrency:
                        buff.writeFloatField(false, recordsData.fieldAsFloat[idx]);
                        break;
                    case RPCFieldType.dtString:
                        buff.writeStringField(false, recordsData.fieldAsString[idx]);                        
                        break;
                    case RPCFieldType.dtDateTime:
                    case RPCFieldType.dtDate:
                    case RPCFieldType.dtTime:
                        buff.writeDateTimeField(false, recordsData.fieldAsDateTime[idx]);
                        break;
                    case RPCFieldType.dtBoolean:
                        buff.writeBoolField(false, recordsData.fieldAsBool[idx]);
                        break;
                    case RPCFieldType.dtBlob:
                        break;
                    case RPCFieldType.dtByteArray:
                        break;
                    case RPCFieldType.dtObject:
                        break;
                    case RPCFieldType.dtVariant:
                        break;
                    default:
                        break;
                }
                
            });
        }

        /// <summary>
        /// The workflow parent id and form id form the first record of the initialization buffer,
        /// ahead of anything the base class adds as parameters.
        /// </summary>
        protected override void initBufferBeforeParams(RPCBuffer pInitBuffer) {
            pInitBuffer.writeIntField(true, workflowParentId);
            pInitBuffer.writeIntField(false, workflowFormId);
        }

        protected override void initBufferAfterParams(RPCBuffer pInitBuffer) {

        }

        /// <summary>
        /// Builds the initialization batch. handleInitializeReturn reads replies by position: 1
        /// application, 2 literals, 3 types, 4 transactions, 5 languages, 6 relation fields, 7
        /// allow-null. This order must therefore stay fixed. The hook below receives the lists
        /// after these entries are in place, so subclasses can only add after them.
        /// </summary>
        protected override (RequestPair[], UInt32[], UInt32[]) setupInitializeRequests(RPCBuffer pInitBuffer) {
            List<RequestPair> requests = new List<RequestPair> {
                new RequestPair(0x70000000, pInitBuffer),
                new RequestPair(MSG_APPLICATION, new RPCBuffer()),
                new RequestPair(MSG_LITERALS, new RPCBuffer()),
                new RequestPair(MSG_TYPES, new RPCBuffer()),
                new RequestPair(MSG_TRANSACTIONS, new RPCBuffer()),
                new RequestPair(MSG_LANGUAGES, new RPCBuffer()),
                new RequestPair(MSG_HAS_RELATION, new RPCBuffer()),
                new RequestPair(MSG_ALLOW_NULL, new RPCBuffer())
            };

            // Reply messages the client accepts for this batch. The third returned value is null.
            List<UInt32> expected = new List<UInt32> {
                25,
                MSG_DEBUG,
                MSG_APPLICATION,
                MSG_READY,
                MSG_INIT_ERROR,
                MSG_ACCESS_DENIED,
                MSG_INIT_WARNING,
                MSG_FINISH,
                MSG_RETURN,
                MSG_RETURN_ERROR,
                MSG_LANGUAGES,
                MSG_INIT_INFO,
                MSG_ALLOW_NULL
            };

            internalSetupInitializeRequests(requests, expected);

            return (requests.ToArray(), expected.ToArray(), null);
        }

        /// <summary>
        /// Hook for subclasses to append extra requests or accepted messages. Appending keeps the
        /// eight positions that handleInitializeReturn reads.
        /// </summary>
        protected virtual void internalSetupInitializeRequests(List<RequestPair> pRequests, List<UInt32> pExpectedMsgs) { }

        /// <summary>
        /// Reads the replies by position. The application flag is taken first because
        /// buildHeadersData needs upperCaseOnly. An init-error reply in slot 2, a finish reply in
        /// slot 3 or a return-error reply in slot 4 stops with that message, and the headers stay
        /// unbuilt. On success the edit flags are reset and the state becomes dsEmpty.
        /// </summary>
        protected override (bool, string) handleInitializeReturn(RequestPair[] pRequestPairs) {
            if (pRequestPairs[1].message == MSG_APPLICATION) {
                pRequestPairs[1].buffer.first();
                upperCaseOnly = pRequestPairs[1].buffer.fieldAsBool[0];
            }
            if (pRequestPairs[2].message == MSG_INIT_ERROR) {
                return (false, pRequestPairs[2].buffer.fieldAsString[0]);
            }
            if (pRequestPairs[3].message == MSG_FINISH) {
                return (false, pRequestPairs[3].buffer.fieldAsString[0]);
            }
            if (pRequestPairs[4].message == MSG_RETURN_ERROR) {
                return (false, Translation.getValueFromResource("ProviderErrorFetchTransactions"));
            }

            buildHeaders(pRequestPairs);

            dirtyFieldStatus.Clear();
            isPrePreConsistency = false;
            isPreConsistency = false;

            state = ProviderState.dsEmpty;

            return (true, "");
        }

        /// <summary>
        /// Order matters here. Headers must exist before setHasRelationFields jumps to them by
        /// position, and languages must be loaded before setupRecordsData adds one column per
        /// language.
        /// </summary>
        private void buildHeaders(RequestPair[] pRequestPairs) {
            buildHeadersData(pRequestPairs[3].buffer, pRequestPairs[2].buffer);
            buildLangList(pRequestPairs[5].buffer);
            buildTransactions(pRequestPairs[4].buffer);

            setHasRelationFields(pRequestPairs[6].buffer);
            setAllowNullFields(pRequestPairs[7].buffer);

            setupRecordsData();                        
        }

        /// <summary>
        /// Loads lookup parameters for the header being built. The parameter buffer is fetched from
        /// the server only for the first lookup field of a build, because later calls receive it
        /// through the ref argument. It is indexed as sort "0" on column 1, which holds the
        /// type-record index. Fields with an empty lookup name skip everything.
        /// </summary>
        private void GetLookupParameters(RPCBuffer ABufferFields, string ALookupObj, ref RPCBuffer ALookupParams)
        {            
            if (ALookupObj != "")
            {
                if (ALookupParams == null)
                {
                    ALookupParams = client.transactionExecute(remoteHandle, MSG_GET_LOOKUP_PARAMS, new RPCBuffer(), new uint[] { MSG_GET_LOOKUP_PARAMS }, -1).Result.buffer;
                    ALookupParams.sort("0", new int[] { 1 }, true, false, false);
                }
                // intFindKey positions the cursor on the first row for this type record. The loop
                // then walks rows until the record index in column 1 changes.
                if (ALookupParams.intFindKey("0", new int[] { ABufferFields.recNo }))
                {
                    while ((ALookupParams.eof == false) && (ALookupParams.fieldAsInt[1] == ABufferFields.recNo))
                    {
                        // Only rows with 0 in column 0 produce parameters. Other kinds are read
                        // past without effect.
                        switch (ALookupParams.fieldAsInt[0])
                        {
                            case 0:
                                int iCount = 2;
                                string sParamName;
                                int iParamValue;
                                List<stLookupParametros> _LookupParametrosList = new List<stLookupParametros>();

                                // Scans from column 2. Each integer column starts a parameter
                                // whose value is that integer, and its name sits three columns
                                // later. Non-integer columns advance the scan by one. For example,
                                // columns [0, 4, 7, "x", "y", "CODE"] give paramValue 7 and
                                // paramName "CODE", and the scan resumes at column 6.
                                while (iCount < ALookupParams.fieldCount)
                                {
                                    if (ALookupParams.fieldType[iCount] == RPCFieldType.dtInteger)
                                    {
                                        // A value of -1 throws. The exception propagates out of
                                        // buildHeadersData, and initialization ends with it.
                                        if (ALookupParams.fieldAsInt[iCount] == -1)
                                        {
                                            var Err_msg = "O campo %s, utilizado como parâmetro do lookup %s, não existe na tela ou o Usuário não tem acesso a ele devido a restrições de Perfil";
                                            // Splitting the text at character 21 turns its first
                                            // %s into {0} and its second into {1}. string.Format
                                            // then puts the string two columns after the value,
                                            // with the string one column after it in parentheses,
                                            // first, and the type record's column 0 as text
                                            // second.
                                            Err_msg = Err_msg.Substring(0, 21).Replace("%s", "{0}") + Err_msg.Substring(21).Replace("%s", "{1}");
                                            Err_msg = string.Format(Err_msg, ALookupParams.fieldAsString[iCount + 2] + " (" + ALookupParams.fieldAsString[iCount + 1] + ")", ABufferFields.fieldAsString[0]);
                                            throw new Exception(Err_msg);
                                        }
                                        iParamValue = ALookupParams.fieldAsInt[iCount];
                                        iCount += 3;
                                        sParamName = ALookupParams.fieldAsString[iCount];
                                        _LookupParametrosList.Add(new stLookupParametros()
                                        {
                                            paramName = sParamName,
                                            paramValue = iParamValue
                                        });
                                    }
                                    iCount++;
                                }

                                // Keyed by the type-record index. Dictionary.Add throws
                                // ArgumentException if the same index gets a second kind-0 row
                                // within one build.
                                LookupParametrosDictionary.Add(ALookupParams.fieldAsInt[1], _LookupParametrosList);
                                break;
                            case 1:
                                break;
                            case 2:
                                break;
                            default:
                                break;
                        }
                        ALookupParams.next();
                    }
                }
            }
        }
        
        /// <summary>
        /// Rebuilds headersData from the type and literal buffers, read in lockstep. Each record
        /// pair becomes one header, so both buffers need the same record count and order. The group
        /// list and lookup parameters are cleared first because this loop refills both.
        /// </summary>
        private void buildHeadersData(RPCBuffer pBuffType, RPCBuffer pBuffLit) {
            headersData.rewrite();
            _groupList.Clear();
            LookupParametrosDictionary.Clear();

            pBuffType.first();
            pBuffLit.first();

            RPCBuffer LookupParametrosPerBuffer = null;

            while (!pBuffType.eof) {
                headersData.appendTypedRecord(null);

                // A literal name that parses as an integer is replaced by a fixed prefix plus that
                // number. For example, "12" becomes im_the_dumbest_fieldname_ever_12, so the
                // recordsData column name is not numeric.
                string fieldName = pBuffLit.fieldAsString[5];

                int number;
                if (int.TryParse(fieldName, out number)) {
                    fieldName = $"im_the_dumbest_fieldname_ever_{number}";
                }

                // Check if field is registered as upper case
                string mask = pBuffType.fieldAsString[1];
                if (upperCaseOnly) {
                    mask = mask.Replace('@', '!'); // Re-map chars
                }

                headersData.fieldAsString["providerHeaderFieldName"] = fieldName;
                headersData.fieldAsInt["providerHeaderFieldId"] = pBuffLit.fieldAsInt[1];
                headersData.fieldAsString["providerHeaderFieldCaption"] = pBuffLit.fieldAsString[0];
                headersData.fieldAsInt["providerHeaderDataType"] = pBuffType.fieldAsInt[0];
                headersData.fieldAsInt["providerHeaderSize"] = pBuffType.fieldAsInt[2];
                // Decimal places come from type column 19 when the type record has more than 18
                // fields, and are 0 otherwise.
                headersData.fieldAsInt["providerHeaderDecimal"] = (pBuffType.fieldCount > 18) ? pBuffType.fieldAsInt[19] : 0;
                headersData.fieldAsBool["providerHeaderRequired"] = pBuffLit.fieldAsBool[4];
                headersData.fieldAsBool["providerHeaderReadOnly"] = pBuffType.fieldAsBool[6];
                headersData.fieldAsInt["providerHeaderLangId"] = pBuffType.fieldAsInt[5];

                headersData.fieldAsInt["providerHeaderGroupId"] = pBuffLit.fieldAsInt[2];
                headersData.fieldAsString["providerHeaderGroupCaption"] = pBuffLit.fieldAsString[3];

                // Literal records with six or fewer fields give false.
                headersData.fieldAsBool["providerHeaderBaseForCep"] = (pBuffLit.fieldCount > 6) ? pBuffLit.fieldAsBool[6] : false;

                headersData.fieldAsInt["providerHeaderKeyIndex"] = pBuffType.fieldAsInt[4];
                headersData.fieldAsString["providerHeaderMask"] = mask;
                headersData.fieldAsString["providerHeaderLookupName"] = pBuffType.fieldAsString[3];
                headersData.fieldAsString["providerHeaderHint"] = pBuffType.fieldAsString[12];
                headersData.fieldAsString["providerHeaderHelp"] = pBuffType.fieldAsString[7];

                // An empty default becomes null, and setupRecordsData passes it on as the column's
                // default value.
                headersData.fieldAsVariant["providerHeaderDefaultValue"] = pBuffType.fieldValueIsEmpty(14) ? null : pBuffType.fieldAsVariant[14];

                // Every header starts visible and without a relation. setHasRelationFields flips
                // both flags for relation fields after this loop.
                headersData.fieldAsBool["providerHeaderVisible"] = true;
                headersData.fieldAsBool["providerHeaderHasRelation"] = false;

                // Called while pBuffType is still on this header's record, because its recNo
                // selects the parameter rows.
                GetLookupParameters(pBuffType, pBuffType.fieldAsString[3], ref LookupParametrosPerBuffer);

                // Written only when the type record has more than 20 fields. updateRecord copies
                // any non-null value into the edit record.
                if (pBuffType.fieldCount > 20) {
                    headersData.fieldAsVariant["providerHeaderDefaultUpdateValue"] = pBuffType.fieldValueIsEmpty(20) ? null : pBuffType.fieldAsVariant[20];
                }

                // A group is added the first time its id appears, with order set to the list size
                // at that moment, so the sort below keeps first-seen order.
                if (!_groupList.Exists(g => g.groupId == pBuffLit.fieldAsInt[2])) {
                    _groupList.Add(new FieldGroup {
                        groupId = pBuffLit.fieldAsInt[2],
                        groupName = pBuffLit.fieldAsString[3],
                        order = _groupList.Count
                    });
                }

                pBuffType.next();
                pBuffLit.next();
            }
            _groupList.Sort((l, r) => l.order.CompareTo(r.order));

            // Registers named sorts on field name and field id, which strFindKey and intFindKey
            // use in findHeaderByFieldName, and then clears currentSortName.
            headersData.sort("providerHeaderFieldName", new int[] { 0 }, true, false);
            headersData.sort("providerHeaderFieldId", new int[] { 1 }, true, false);
            headersData.currentSortName = null;
        }

        /// <summary>
        /// Each item takes the byte id from column 0 and an order from column 2. Sorting by that
        /// order fixes the sequence of _LANG_ columns and of language values in insert and update
        /// buffers.
        /// </summary>
        private void buildLangList(RPCBuffer pBuffLang) {
            _languageList.Clear();

            pBuffLang.first();

            while (!pBuffLang.eof) {
                _languageList.Add(new LanguageItem((byte)pBuffLang.fieldAsByte[0], (int)pBuffLang.fieldAsInt[2]));
                pBuffLang.next();
            }

            _languageList.Sort((l, r) => l.order.CompareTo(r.order));
        }

        /// <summary>
        /// Rebuilds the transaction list and both lookup maps from the transactions reply. Each
        /// record becomes one item, with captions, ids, flags and a nested parameter buffer.
        /// </summary>
        private void buildTransactions(RPCBuffer pBuffTrans) {
            _transactions.Clear();
            
            transactionsById.Clear();
            transactionsByType.Clear();

            pBuffTrans.first();

            RPCBuffer transParamBuffer = new RPCBuffer();
            while (!pBuffTrans.eof) {
                TransactionItem newTrans = new TransactionItem {
                    transactionId = pBuffTrans.fieldAsCardinal[2],
                    caption = pBuffTrans.fieldAsString[0],
                    shortCaption = pBuffTrans.fieldAsString[10],
                    action = (TransactionAction)pBuffTrans.fieldAsInt[1],
                    type = (TransactionType)pBuffTrans.fieldAsInt[3],
                    order = pBuffTrans.fieldAsInt[6],
                    groupId = pBuffTrans.fieldAsInt[7],
                    iconId = pBuffTrans.fieldAsInt[8],
                    canDo = pBuffTrans.fieldAsBool[4],
                    useDigitalSignature = pBuffTrans.fieldAsBool[5],
                    requestWfObs = pBuffTrans.fieldAsBool[9],
                    requiredWfObs = pBuffTrans.fieldAsBool[13],
                    customMsg = pBuffTrans.fieldAsString[12]
                };

                // Column 11 holds a serialized buffer. Each of its records is appended to the new
                // item's transactionParams when it has data.
                transParamBuffer.loadFromStream(pBuffTrans.getStreamField(11));
                if (transParamBuffer.hasData) {
                    foreach (var rec in transParamBuffer) {
                        newTrans.transactionParams.appendFromBuffer(rec);
                    }
                }

                _transactions.Add(newTrans);

                pBuffTrans.next();
            }

            // Sorts by group, then order, then type. For example, two ttInsert items in groups 2
            // and 1 end with the group 1 item first, and that item is the one transactionsByType
            // keeps.
            _transactions.Sort((l, r) => {
                int res = l.groupId.CompareTo(r.groupId);
                if (res == 0)
                    res = l.order.CompareTo(r.order);
                if (res == 0)
                    res = l.type.CompareTo(r.type);
                return res;
            });

            // Later duplicates by id or type are skipped, so each map holds the first item in
            // sorted order.
            foreach (TransactionItem trans in _transactions) {
                if (!transactionsById.ContainsKey(trans.transactionId)) {
                    transactionsById.Add(trans.transactionId, trans);
                }

                if (!transactionsByType.ContainsKey(trans.type)) {
                    transactionsByType.Add(trans.type, trans);
                }
            }
        }

        /// <summary>
        /// Each row's column 0 is a header position. That header is marked as a relation field and
        /// hidden. newRecord copies relation values into new records, and postInsert lists hidden
        /// headers' columns under fieldsIndex.
        /// </summary>
        private void setHasRelationFields(RPCBuffer pBuffer) {
            pBuffer.first();
            while (!pBuffer.eof) {
                headersData.jumpTo(pBuffer.fieldAsInt[0]);
                headersData.fieldAsBool["providerHeaderHasRelation"] = true;
                headersData.fieldAsBool["providerHeaderVisible"] = false;

                pBuffer.next();
            }
        }

        /// <summary>
        /// Reads only the first field of the reply's current record. The property setter notifies
        /// bindings.
        /// </summary>
        private void setAllowNullFields(RPCBuffer pBuffer) {
            allowNullFields = pBuffer.fieldAsBool[0];
        }

        /// <summary>
        /// Lays out the recordsData columns from the headers in stored order and writes each
        /// header's own column into providerHeaderRealIndex. A header with a language id gets one
        /// column per language after its own, and a header with a lookup name gets a read-only
        /// string _DESCRIPTION column after those. For example, headers A (plain), B (language
        /// field, languages x and y) and C (lookup) give columns A=0, B=1, B_LANG_x=2, B_LANG_y=3,
        /// C=4, C_DESCRIPTION=5, with real indexes 0, 1 and 4.
        /// </summary>
        private void setupRecordsData() {
            int recordsIndex = 0;

            nullFieldStatus.Clear();

            foreach (RPCRecord headerRec in headersData) { 
                string name = headerRec["providerHeaderFieldName"].asString;
                RPCFieldType type = PelneRix.Buffer.RPCBuffer.tallarioToRpcFieldType(headerRec["providerHeaderDataType"].asInteger);
                
                RPCFieldExtraInfo extraInfo = new RPCFieldExtraInfo (
                        headerRec["providerHeaderDefaultValue"].asVariant,
                        headerRec["providerHeaderFieldCaption"].asString,
                        headerRec["providerHeaderMask"].asString,
                        headerRec["providerHeaderRequired"].asBoolean,
                        headerRec["providerHeaderReadOnly"].asBoolean,
                        headerRec["providerHeaderFieldId"].asInteger,
                        headerRec["providerHeaderDecimal"].asInteger,
                        headerRec["providerHeaderDataType"].asInteger,
                        headerRec["providerHeaderLangId"].asByte);

                headerRec["providerHeaderRealIndex"].asInteger = recordsIndex;

                recordsData.setFieldNameAndType(recordsIndex++, name, type, extraInfo);

                // Every column gets a null flag starting at false, so later code can index
                // nullFieldStatus by any column name.
                nullFieldStatus.Add(name, false);

                if (headerRec["providerHeaderLangId"].asInteger > 0)
                {
                    foreach (var lang in _languageList)
                    {
                        // Language columns reuse the base field's settings but take the language
                        // string as caption and that language's id.
                        extraInfo = new RPCFieldExtraInfo(
                            headerRec["providerHeaderDefaultValue"].asVariant,
                            lang.languageString,
                            headerRec["providerHeaderMask"].asString,
                            headerRec["providerHeaderRequired"].asBoolean,
                            headerRec["providerHeaderReadOnly"].asBoolean,
                            headerRec["providerHeaderFieldId"].asInteger,
                            headerRec["providerHeaderDecimal"].asInteger,
                            headerRec["providerHeaderDataType"].asInteger,
                            lang.languageId);

                        string fieldName = $"{name}_LANG_{lang.languageId}";

                        recordsData.setFieldNameAndType(recordsIndex++, fieldName, type, extraInfo);

                        nullFieldStatus.Add(fieldName, false);
                    }
                }

                // The description column's language is the client language or the mobile language,
                // depending on Translation.useCydaNia.
                if (!string.IsNullOrWhiteSpace(headerRec["providerHeaderLookupName"].asString)) {
                    extraInfo = new RPCFieldExtraInfo (
                        null,
                        headerRec["providerHeaderFieldCaption"].asString,
                        "",
                        false, // required
                        true, // readonly
                        headerRec["providerHeaderFieldId"].asInteger,
                        0, // decimal
                        (int)RPCFieldType.dtString, // tallario type
                        Translation.useCydaNia ?
                        client.language.getLanguageId() : 
                        Translation.mobileLanguage.getLanguageId());
                    
                    recordsData.setFieldNameAndType(recordsIndex++, $"{name}_DESCRIPTION", RPCFieldType.dtString, extraInfo);

                    nullFieldStatus.Add($"{name}_DESCRIPTION", false);
                }
            }
        }

        /// <summary>
        /// Returns to dsNotInitiated, so a later fetch throws until initialization runs again.
        /// </summary>
        protected override void afterTerminate() {
            base.afterTerminate();

            state = ProviderState.dsNotInitiated;
        }

        /// <summary>
        /// Leaves the provider initialized but empty, which still allows newRecord and fetches.
        /// </summary>
        protected override void clearData() {
            base.clearData();

            _recordsCache.rewrite();
            state = ProviderState.dsEmpty;
        }

        /// <summary>
        /// Builds the locate request. An uninitialized provider throws. Edit states, or a missing
        /// ttLocate transaction, return (null, null) and send nothing. A key refresh sends all keys
        /// in one record. Every other case sends a first record with workflowEntryId (inspectors)
        /// or 0, and a second record with the direction code.
        /// </summary>
        protected override (RequestPair[], UInt32[]) setupFetchRecordRequest(RecordDirection pDirection, object[] pKeys) {
            if (state == ProviderState.dsNotInitiated) {
                throw new Exception(Translation.getValueFromResource("RemoteObjectNotInitialized", GetType().Name));
            }
            if (state != ProviderState.dsBrowse && state != ProviderState.dsEmpty) {
                return (null, null);
            }
            if (!transactionsByType.TryGetValue(TransactionType.ttLocate, out TransactionItem transaction)) {
                return (null, null);
            }

            UInt32[] expected = { MSG_AGAIN, MSG_NO_RECORD, MSG_NOT_FOUND, MSG_ACCESS_DENIED };

            RPCBuffer buff = new RPCBuffer();
            if (pDirection == RecordDirection.RefreshRecord) {
                // A null or empty key array takes the no-key path. Its second record holds 0, the
                // same code as First.
                if (pKeys?.Length > 0) {
                    buff.writeTypedFields(true, pKeys, null);
                }
                else {
                    buff.writeIntField(true, isWorkflowInspector ? workflowEntryId : 0);
                    buff.writeIntField(true, 0);
                }
            }
            else {
                // For example, Next from a non-inspector writes the records [0] and [1], and Prior
                // writes [0] and [-1].
                buff.writeIntField(true, isWorkflowInspector ? workflowEntryId : 0);

                switch (pDirection) {
                    case RecordDirection.First:
                        buff.writeIntField(true, FIRST_RECORD);
                        break;
                    case RecordDirection.Next:
                        buff.writeIntField(true, NEXT_RECORD);
                        break;
                    case RecordDirection.Prior:
                        buff.writeIntField(true, PRIOR_RECORD);
                        break;
                    case RecordDirection.Last:
                        buff.writeIntField(true, LAST_RECORD);
                        break;
                    case RecordDirection.RefreshAll:
                        buff.writeIntField(true, REFRESH_DATA);
                        break;
                }
            }

            return (new RequestPair[] { new RequestPair(transaction.transactionId, buff) }, expected);
        }

        /// <summary>
        /// Subclasses return true to turn a not-found reply into a failure. By default not-found
        /// counts as success.
        /// </summary>
        protected virtual bool throwRecordNotFoundError => false;

        /// <summary>
        /// No-record and access-denied replies fail. MSG_AGAIN, and not-found unless overridden,
        /// fall through to success.
        /// </summary>
        protected override (bool, string, bool) handleFetchRecordReturn(RequestPair[] pRequestPairs, RecordDirection pDirection) {
            switch (pRequestPairs[0].message) {
                case MSG_NO_RECORD:
                    return (false, Translation.getValueFromResource("ProviderErrorRecord"), false);
                case MSG_ACCESS_DENIED:
                    return (false, Translation.getValueFromResource("ProviderErrorAccessDenied"), false);
                case MSG_NOT_FOUND:
                    if (throwRecordNotFoundError) {
                        return (false, Translation.getValueFromResource("ProviderErrorNotFound"), false);
                    }
                    break;
            }

            return (true, "", true);
        }

        /// <summary>
        /// Decides which returned rows become data. Row 0, and every row when null status is off,
        /// empties recordsData and enters dsBrowse before being added, so the provider holds one
        /// record. With null status on, row 1 carries one flag per column in column order and is
        /// stored inverted, so a false flag marks the column null. Later rows are dropped.
        /// </summary>
        protected override bool shouldAddCurrentRecord(RPCRecord pReturnedRecord) {
            if (pReturnedRecord.recordIndex == 0 || !writeNullStatus) {
                recordsData.rewrite();
                state = ProviderState.dsBrowse;

                return true;
            }

            if (pReturnedRecord.recordIndex == 1) {
                int returnedRecIndex = 0;
                // Sorting the field infos by index lines them up with the flag positions,
                // including language and description columns.
                var fieldList = new List<RPCFieldNameInfo>(recordsData.fieldNames.Values);

                fieldList.Sort((l, r) => l.index.CompareTo(r.index));

                foreach (var field in fieldList) {
                    nullFieldStatus[field.fieldName] = !pReturnedRecord[returnedRecIndex++].asBoolean;
                }

                return false; // Do not add to data
            }

            return false;
        }

        /// <summary>
        /// Only date and string fields can be null, and only while null status is on. Empty text
        /// counts as null.
        /// </summary>
        private bool getFieldNullStatus(RPCField pField) {

            if (writeNullStatus && (pField.fieldType.isDateType() || pField.fieldType.isStrType())) {
                return string.IsNullOrEmpty(pField.asString);
            }

            return false;
        }

        /// <summary>
        /// Runs for each field while a fetched row is copied. A field listed in dirtyFieldStatus
        /// keeps its inverted dirty flag; otherwise the flag is computed from the returned value.
        /// For example, dirtyFieldStatus[NAME] = true gives nullFieldStatus[NAME] = false whatever
        /// was returned.
        /// </summary>
        protected override bool shouldAddCurrentField(RPCRecord pNewRec, RPCRecord pRetRec, int pNewRecIdx, ref int pRetRecIdx) {
            var field = pNewRec[pNewRecIdx];
            var retField = pRetRec[pRetRecIdx];

            var fieldName = field.buffer.fieldName[field.fieldIndex];

            nullFieldStatus[fieldName] = dirtyFieldStatus.Count > 0 && dirtyFieldStatus.ContainsKey(fieldName) ? !dirtyFieldStatus[fieldName] : getFieldNullStatus(retField);

            return true; // Populate currentRecord in recordsData
        }

        /// <summary>
        /// Text starting with Y (any case) gives (true, false). Text starting with N gives (true,
        /// true). Anything else gives (false, false).
        /// </summary>
        protected override (bool, bool) checkBlobStr(string pValue) {
            if (pValue.StartsWith("Y", StringComparison.OrdinalIgnoreCase)) {
                return (true, false);
            }

            if (pValue.StartsWith("N", StringComparison.OrdinalIgnoreCase)) {
                return (true, true);
            }

            return (false, false);
        }

        /// <summary>
        /// The blob cache works on the original field and buffer objects, not on separate
        /// instances.
        /// </summary>
        protected override RPCField blobCacheFieldInstance(RPCField pOriginalField) {
            return pOriginalField;
        }

        protected override RPCBuffer blobCacheBufferInstance(RPCBuffer pOriginalBuffer) {
            return pOriginalBuffer;
        }

        /// <summary>
        /// Builds the blob request record. It holds the field position, replaced by the header
        /// position when the name resolves to a header. Then comes a language byte for language
        /// columns, a flag that is true for the graphic, binary-store and model file types, and
        /// workflowEntryId. The third returned value is MSG_TABLE_CONTENTS.
        /// </summary>
        protected override (RequestPair, UInt32[], UInt32) setupBlobFetchRequest(RPCField pField) {
            RPCBuffer currentBuffer = pField.buffer;

            int recIndex = pField.fieldIndex;
            var fieldInfo = currentBuffer.getFieldInfo(recIndex);

            var fieldName = fieldInfo?.fieldName ?? "";
            // Language and description columns resolve through their field id to the base header,
            // so they send the base header's position. Language columns add their language byte.
            if (findHeaderByFieldName(fieldName)) {
                recIndex = headersData.recNo; // Change to fieldId index from remote to save processing time
            }

            var fieldType = fieldInfo?.extraInfo?.tallarioType ?? 0;
            var fieldLang = fieldInfo?.extraInfo?.languageId ?? 0;

            RPCBuffer sendParams = new RPCBuffer();
            sendParams.writeIntField(true, recIndex);
            if (fieldLang > 0) {
                sendParams.writeByteField(false, fieldLang);
            }

            sendParams.writeBoolField(false, fieldType == GRAPHIC_FILE_TYPE || fieldType == BINARY_STORE_FILE_TYPE || fieldType == MODEL_FILE_TYPE);

            sendParams.writeIntField(false, workflowEntryId);

            uint[] expected = {
                MSG_TABLE_CONTENTS,
                MSG_AUX_FINISH,
                MSG_MULTI_RETURN
            };

            return (new RequestPair(MSG_BLOB_FETCH, sendParams), expected, MSG_TABLE_CONTENTS);
        }

        /// <summary>
        /// Parameters go out with MSG_ASSIGN_PROPS, and MSG_ACK is the only accepted reply.
        /// </summary>
        protected override (UInt32, UInt32[], UInt32) getSetupParamsMessages() {
            return (MSG_ASSIGN_PROPS, new UInt32[] { MSG_ACK }, MSG_ACK);
        }

        /// <summary>
        /// A refresh is a RefreshAll fetch, which setupFetchRecordRequest sends with REFRESH_DATA.
        /// </summary>
        protected override Task<(bool, string)> getRefreshTask(bool pContinueOnCapturedContext) {
            return fetchRecord(RecordDirection.RefreshAll, pContinueOnCapturedContext);
        }

        // A provider holds one record at a time, found by its keys (locateRecord); it has no filter.
        public override Task<(bool, string)> filter(RPCBuffer pFilterInfo, bool pContinueOnCapturedContext = false) {
            throw new NotSupportedException();
        }

        #endregion

        #region Tables info
        /// <summary>
        /// Positions headersData on the header for a recordsData column name and reports whether
        /// one was found. A base field name is found directly. A _LANG_ or _DESCRIPTION name is
        /// resolved through its column's field id. On success the cursor stays on the match, which
        /// the getters below read right after the call. On failure it stays wherever the search
        /// left it.
        /// </summary>
        private bool findHeaderByFieldName(string pFieldName) {
            int prevRecIndex = -1;
            try {
                if (headersData.strFindKey(@"providerHeaderFieldName", new string[] { pFieldName })) {
                    prevRecIndex = headersData.recNo;
                    return true;
                }

                var fieldIndex = recordsData.fieldIndexByName(pFieldName);
                if (fieldIndex >= 0) {
                    var fieldInfo = recordsData.getFieldInfo(fieldIndex);
                    var fieldId = fieldInfo?.extraInfo?.fieldId ?? 0;

                    if (headersData.intFindKey(@"providerHeaderFieldId", new int[] { fieldId })) {
                        prevRecIndex = headersData.recNo;
                        return true;
                    }
                }

                return false;
            }
            finally {
                if (prevRecIndex >= 0) {
                    headersData.jumpTo(prevRecIndex);
                }
            }
        }

        /// <summary>
        /// Returns (-1, null) for names that match no header.
        /// </summary>
        public ( int fieldGroupId, string fieldGroupName ) getFieldGroup(string pFieldName) {
            if (!findHeaderByFieldName(pFieldName))
                return (-1, null);

            return (
                    fieldGroupId: headersData.fieldAsInt["providerHeaderGroupId"],
                    fieldGroupName: headersData.fieldAsString["providerHeaderGroupCaption"]
                );
        }

        /// <summary>
        /// Returns null for unknown names and the stored lookup name otherwise, which may be empty
        /// for non-lookup fields.
        /// </summary>
        public string getFieldLookupName(string pFieldName) {
            if (!findHeaderByFieldName(pFieldName))
                return null;

            return headersData.fieldAsString["providerHeaderLookupName"];
        }

        /// <summary>
        /// Returns the header position, not the recordsData column. This is the index that
        /// setFieldValue and jumpTo expect.
        /// </summary>
        public int getFieldIdxByFieldName(string pFieldName)
        {
            if (!findHeaderByFieldName(pFieldName))
                return -1;

            return headersData.recNo;
        }

        /// <summary>
        /// True only for known fields whose lookup name has non-whitespace text.
        /// </summary>
        public bool fieldIsLookup(string pFieldName)
        {
            if (!findHeaderByFieldName(pFieldName))
                return false;

            return !string.IsNullOrWhiteSpace(headersData.fieldAsString["providerHeaderLookupName"]);
        }

        /// <summary>
        /// Reads the column right after the field's real column. For a lookup field without
        /// languages, setupRecordsData makes that column the _DESCRIPTION column. Returns null
        /// before initialization or for non-lookup fields.
        /// </summary>
        public string getFieldLookupDescription(string pFieldName)
        {
            if (initialized && fieldIsLookup(pFieldName))
            {
                int idx = headersData.fieldAsInt["providerHeaderRealIndex"] + 1;
                return recordsData.fieldAsString[idx];
            }

            return null;
        }

        /// <summary>
        /// Writes into the same column that getFieldLookupDescription reads. Does nothing before
        /// initialization or for non-lookup fields.
        /// </summary>
        public void setFieldLookupDescription(string pFieldName, string pNewDescription)
        {
            if (initialized && fieldIsLookup(pFieldName))
            {
                int idx = headersData.fieldAsInt["providerHeaderRealIndex"] + 1;
                recordsData.fieldAsString[idx] = pNewDescription;
            }
        }

        /// <summary>
        /// Returns the lookup field's own value as an integer, or 0 before initialization or for
        /// non-lookup fields.
        /// </summary>
        public int getFieldLookupValue(string pFieldName)
        {
            if (initialized && fieldIsLookup(pFieldName))
            {
                int idx = headersData.fieldAsInt["providerHeaderRealIndex"];
                return recordsData.fieldAsInt[idx];
            }

            return 0;
        }

        /// <summary>
        /// Returns the stored tallario type code, or -1 for unknown names.
        /// </summary>
        public int getTallarioFieldType(string pFieldName) {
            if (!findHeaderByFieldName(pFieldName))
                return -1;

            return headersData.fieldAsInt["providerHeaderDataType"];
        }
        #endregion

        #region Record handling logic
        /// <summary>
        /// Collects the current values of relation fields, those flagged by setHasRelationFields,
        /// keyed by field name.
        /// </summary>
        private IDictionary<string, object> getCurrentRelationFields() {
            var relationFields = new Dictionary<string, object>();
            foreach (var headerRec in headersData) {
                if (headerRec["providerHeaderHasRelation"].asBoolean) {
                    string fieldName = headerRec["providerHeaderFieldName"].asString;
                    object fieldValue = recordsData.fieldAsVariant[fieldName];
                    relationFields.Add(fieldName, fieldValue);
                }
            }

            return relationFields;
        }

        /// <summary>
        /// Returns the current record's key values ordered by key index, or null outside browse and
        /// update state or when no header has a key index of 0 or more. For example, KeyIndex 1 on
        /// X = 5 and KeyIndex 0 on Y = "a" give ["a", 5].
        /// </summary>
        private object[] getCurrentKeys() {
            if (state != ProviderState.dsBrowse && state != ProviderState.dsUpdate) {
                return null;
            }

            var toSort = new List<(int, object)>();

            foreach (var headerRec in headersData) {
                if (headerRec["providerHeaderKeyIndex"].asInteger >= 0) {
                    string fieldName = headerRec["providerHeaderFieldName"].asString;
                    object fieldValue = recordsData.fieldAsVariant[fieldName];

                    toSort.Add((headerRec["providerHeaderKeyIndex"].asInteger, fieldValue));
                }
            }

            if (toSort.Count <= 0) {
                return null;
            }

            toSort.Sort((l, r) => l.Item1.CompareTo(r.Item1));

            object[] keys = new object[toSort.Count];
            int idx = 0;
            foreach (var key in toSort) {
                keys[idx++] = key.Item2;
            }

            return keys;
        }

        private string getTransactionNotFoundMsg(TransactionType pTransaction) {
            return Translation.getValueFromResource("ProviderErrorTransactionNotFound", pTransaction.getReadableText());
        }

        /// <summary>
        /// Starts an insert. The checks run first and return without changing state: insert
        /// permission, a browse or empty state, and a ttInsert transaction the user can run. The
        /// current record's keys and relation values are taken before the new record is appended.
        /// </summary>
        public (bool, string) newRecord() {
            if (!canInsert) {
                return (false, Translation.getValueFromResource("ProviderErrorCannotInsert"));
            }
            if (state != ProviderState.dsBrowse && state != ProviderState.dsEmpty) {
                return (false, Translation.getValueFromResource("ProviderErrorInvalidState"));
            }
            if (!transactionsByType.TryGetValue(TransactionType.ttInsert, out TransactionItem transaction) || !transaction.canDo) {
                return (false, getTransactionNotFoundMsg(TransactionType.ttInsert));
            }

            // Gets relations keys in case we are comming from something other than an empty dataset. 
            IDictionary<string, object> prevRelations = null;
            // Keys are read before the state changes, because getCurrentKeys returns null in
            // insert state.
            _keys = getCurrentKeys();
            if (state == ProviderState.dsBrowse) {
                prevRelations = getCurrentRelationFields();
            }

            state = ProviderState.dsInsert;

            _origRecord = null;
            // The appended empty record becomes the edit target. Relation values from the browsed
            // record are then written into it.
            _editRecord = recordsData.appendTypedRecord(null);

            // Restores relation values
            if (prevRelations != null) {
                foreach (var relPair in prevRelations) {
                    _editRecord[relPair.Key].asVariant = relPair.Value;
                }
            }

            // Recomputes null flags so they describe the new empty record.
            updateFieldNullStatus();

            return (true, "");
        }

        /// <summary>
        /// Recomputes the null flag of every column of the edit record from dirtyFieldStatus or the
        /// field's text. Does nothing when no edit is open.
        /// </summary>
        public void updateFieldNullStatus() {
            if (_editRecord == null) {
                return;
            }

            foreach (var field in _editRecord) {
                var fieldName = field.buffer.fieldName[field.fieldIndex];

                nullFieldStatus[fieldName] = dirtyFieldStatus.Count > 0 && dirtyFieldStatus.ContainsKey(fieldName) ? !dirtyFieldStatus[fieldName] : getFieldNullStatus(field);
            }
        }

        /// <summary>
        /// Starts an update. It requires update permission, browse state and a ttUpdate transaction
        /// the user can run, and stores the keys used by postUpdate.
        /// </summary>
        public (bool, string) updateRecord() {
            if (!canUpdate) {
                return (false, Translation.getValueFromResource("ProviderErrorCannotUpdate"));
            }
            if (state != ProviderState.dsBrowse) {
                return (false, Translation.getValueFromResource("ProviderErrorInvalidState"));
            }
            if (!transactionsByType.TryGetValue(TransactionType.ttUpdate, out TransactionItem transaction) || !transaction.canDo) {
                return (false, getTransactionNotFoundMsg(TransactionType.ttUpdate));
            }

            _keys = getCurrentKeys();

            state = ProviderState.dsUpdate;

            // The edit record is appended from the current record. postUpdate compares the two to
            // send only changed fields.
            _origRecord = recordsData.currentRecord;
            _editRecord = recordsData.appendTypedRecord(_origRecord);

            // Headers with a default update value overwrite the edit record, so that value is sent
            // whenever it differs from the stored one.
            foreach (var headerRec in headersData) {
                if (headerRec["providerHeaderDefaultUpdateValue"].asVariant != null) {
                    string name = headerRec["providerHeaderFieldName"].asString;
                    _editRecord[name].asVariant = headerRec["providerHeaderDefaultUpdateValue"].asVariant;
                }
            }


            // The null flags at edit start are copied so postUpdate can detect a flag change on an
            // unchanged value.
            _origNullValues.Clear();
            foreach (var pair in nullFieldStatus) {
                _origNullValues[pair.Key] = pair.Value;
            }

            return (true, "");
        }

        /// <summary>
        /// Returns false when no edit is open. Otherwise it drops the edit record and returns to
        /// browse or empty.
        /// </summary>
        public bool cancelEdit() {
            if (state != ProviderState.dsInsert && state != ProviderState.dsUpdate) {
                return false;
            }

            if (_editRecord != null) { // Some implementations will trigger afterScroll between completing record. So _editRecord could be null
                recordsData.removeRecord(_editRecord.recordIndex);
                _editRecord = null;
                _origRecord = null;
                _origNullValues.Clear();
            }

            // Browse if any record remains, otherwise empty.
            state = recordsData.hasData ? ProviderState.dsBrowse : ProviderState.dsEmpty;

            return true;
        }

        public UInt32 ReadFlexGridHandle => _readFlexGridHandle;
        private UInt32 _readFlexGridHandle;

        /// <summary>
        /// Blocks until the reply arrives and stores its first field as the handle.
        /// </summary>
        public void GetReadFlexGridHandle() {
            uint[] expected = { MSG_READ_FLEX_HANDLE };
            var response = client.transactionExecute(remoteHandle, MSG_READ_FLEX_HANDLE, new RPCBuffer(), expected).Result;
            _readFlexGridHandle = (UInt32)response.buffer.fieldAsInt[0];
        }

        public object[] getKeys() {
            return _keys;
        }

        /// <summary>
        /// Posts the open edit. Null flags are refreshed first so they match the edit record. On
        /// success the edit record is removed, customTransactionId is reset, and the record is
        /// located again when keys are known. A pre-consistency run makes postInsert and postUpdate
        /// return false, so the edit stays open with the adjusted values. Exceptions come back as
        /// (false, message).
        /// </summary>
        public async Task<(bool, string)> postRecord(bool pPreConsist = false, object[] pAdditionalHeaders = null) {
            try {
                if (state != ProviderState.dsInsert && state != ProviderState.dsUpdate) {
                    return (false, Translation.getValueFromResource("ProviderErrorInvalidState"));
                }

                updateFieldNullStatus();

                var (ok, message) = (state == ProviderState.dsInsert) ?
                                    await postInsert(pPreConsist, pAdditionalHeaders) :
                                    await postUpdate(pPreConsist, pAdditionalHeaders);

                if (ok) {
                    if (_editRecord != null) { // Some implementations will trigger afterScroll between completing record. So _editRecord could be null
                        recordsData.removeRecord(_editRecord.recordIndex);
                        _editRecord = null;
                        _origRecord = null;
                    }

                    customTransactionId = INVALID_TRANSACTION_ID;

                    state = recordsData.hasData ? ProviderState.dsBrowse : ProviderState.dsEmpty;

                    // With no keys, for example after a form-return insert, no locate is done.
                    if ((_keys?.Length ?? 0) > 0) {
                        await locateRecord(_keys, true);
                    }

                    return (ok, message);
                }

                return (false, message);
            }
            catch (Exception err) {
                return (false, err.Message); 
            }
        }

        /// <summary>
        /// pIndex is a header position. The value goes into that header's real column in pDestRec.
        /// </summary>
        private void setFieldValue(RPCRecord pDestRec, int pIndex, object pValue) {
            int realIdx = headersData.getRecord(pIndex)["providerHeaderRealIndex"].asInteger;
            pDestRec[realIdx].asVariant = pValue;
        }

        /// <summary>
        /// Writes into the column right after the header's real column.
        /// </summary>
        private void setFieldDescription(RPCRecord pDestRec, int pIndex, string pValue) {
            int realIdx = headersData.getRecord(pIndex)["providerHeaderRealIndex"].asInteger + 1;
            pDestRec[realIdx].asString = pValue;
        }

        /// <summary>
        /// Serialises the edit record into the insert transaction, or into a pre-consistency check,
        /// and interprets the reply. Success returns true with warnings. A pre-consistency reply
        /// updates the edit record and returns false.
        /// </summary>
        private async Task<(bool, string)>  postInsert(bool pPreConsist, object[] pAdditionalHeaders = null) {
            if (!transactionsByType.TryGetValue(TransactionType.ttInsert, out TransactionItem transaction)) {
                return (false, getTransactionNotFoundMsg(TransactionType.ttInsert));
            }

            using (RPCBuffer insertBuffer = new RPCBuffer()) {

                UInt32 transactionId = (customTransactionId != INVALID_TRANSACTION_ID) ?
                                        customTransactionId : transaction.transactionId;

                // First record: -1 and the employee id. A pre-consistency check adds the
                // transaction id and any additional headers.
                insertBuffer.writeIntField(true, -1);
                insertBuffer.writeIntField( false, client.employeeId );

                if (pPreConsist) {
                    insertBuffer.writeCardinalField(false, transactionId);
                    if ((pAdditionalHeaders?.Length ?? 0) > 0) {
                        insertBuffer.writeTypedFields(false, pAdditionalHeaders, null);
                    }
                }

                RPCBuffer indexBuffer = new RPCBuffer();

                // One record per header: the value, then its null flag when null status is on,
                // then for a language field a language id, value and optional flag for each
                // language in _languageList order. For example, language field B with languages x
                // and y and null status on gives B, flagB, x, B_LANG_x, flag, y, B_LANG_y, flag.
                foreach (var headerRec in headersData) {
                    var fieldName = headerRec["providerHeaderFieldName"].asString;

                    insertBuffer.writeFieldFromRecord(true, _editRecord, fieldName);

                    if (writeNullStatus) {
                        insertBuffer.writeBoolField(false, nullFieldStatus[fieldName]);
                    }

                    if (headerRec["providerHeaderLangId"].asInteger > 0)
                    {
                        foreach (var lang in _languageList)
                        {
                            var langFieldName = $"{fieldName}_LANG_{lang.languageId}";

                            insertBuffer.writeByteField(false, lang.languageId);
                            insertBuffer.writeFieldFromRecord(false, _editRecord, langFieldName);

                            if (writeNullStatus)
                            {
                                insertBuffer.writeBoolField(false, nullFieldStatus[langFieldName]);
                            }
                        }
                    }

                    if (!headerRec["providerHeaderVisible"].asBoolean) {
                        indexBuffer.writeIntField(true, headerRec["providerHeaderRealIndex"].asInteger);
                    }
                }

                // Hidden (relation) headers are listed in a final record: "fieldsIndex" followed
                // by their real column indexes.
                if (indexBuffer.hasData) {
                    insertBuffer.writeStringField(true, "fieldsIndex");

                    indexBuffer.first();
                    while (!indexBuffer.eof) {
                        insertBuffer.writeFieldFromBuffer(false, indexBuffer, 0);
                        indexBuffer.next();
                    }
                }

                // The observation request is sent along with the main request, and its reply
                // becomes the warnings text.
                RequestPair[] request = new RequestPair[2] {
                    new RequestPair( ( pPreConsist ) ? MSG_PRE_CONSISTENCY : transactionId, insertBuffer),
                    new RequestPair( MSG_GET_OBSERVATION, new RPCBuffer())
                };
                uint[] expectedMessages = { MSG_INSERT_FAILED, MSG_INSERTED, MSG_FORM_RETURN, MSG_RETURN_ERROR, MSG_RETURN, MSG_ACCESS_DENIED, MSG_WORKFLOW_CANCEL, MSG_PRE_CONSISTENCY, MSG_GET_OBSERVATION };

                (var execResult, var responses, var msg) = await client.simpleTransactionExecute(remoteHandle, request, expectedMessages);
                // Transport failures return the client's message before any reply is inspected.
                if (execResult != ExecutionResult.reOK) {
                    return (false, msg);
                }

                if (responses[0].message == MSG_WORKFLOW_CANCEL) {
                    return (false, Translation.getValueFromResource("ProviderErrorWorkflowControlledTransaction", transactionId));
                }
                if (responses[0].message == MSG_ACCESS_DENIED) {
                    return (false, Translation.getValueFromResource("ProviderErrorAccessDenied"));
                }
                if (responses[0].message == MSG_INSERT_FAILED) {
                    return (false, formatErrorBuffer("ProviderErrorInsert", responses[0].buffer));
                }
                if (responses[0].message == MSG_RETURN_ERROR) {
                    return (false, formatErrorBuffer("ProviderErrorExecuteTransaction", responses[0].buffer, transactionId));
                }
                // Keys in the reply's current record replace _keys, so postRecord locates the
                // inserted record by them.
                if (responses[0].message == MSG_INSERTED || responses[0].message == MSG_RETURN) {
                    //Insert transaction now accepts returning local keys
                    RPCBuffer retbuf = responses[0].buffer;
                    int index = 0;
                    _keys = new object[retbuf.fieldCount];
                    foreach (var rec in retbuf.currentRecord) {
                        _keys[index++] = rec.asVariant;
                    }
                    return (true, getWarnings(responses[1]));
                }
                else if (responses[0].message == MSG_FORM_RETURN) {
                    // A form return clears the keys, so postRecord does not locate afterwards.
                    _keys = null;
                    return (true, getWarnings(responses[1]));
                }
                else if (responses[0].message == MSG_PRE_CONSISTENCY) {
                    // A pre-consistency reply carries one row per header. A trailing 999999/date
                    // record is removed before the rows are forwarded with
                    // MSG_PRE_CONSISTENCY_RETURN.
                    var returnBuffer = responses[0].buffer;
                    returnBuffer.last(); //the field 999999 (if it exists) comes in the last record

                    if ((returnBuffer.fieldCount == 2) && returnBuffer.fieldType[0].isIntType() 
                            && returnBuffer.fieldAsInt[0] == 999999 && returnBuffer.fieldType[1].isDateType()) { //delete the last record 
                        returnBuffer.deleteRecord(); 
                    }

                    returnBuffer.first();
                    var responsesP3 = await client.transactionExecute(remoteHandle, MSG_PRE_CONSISTENCY_RETURN, returnBuffer, new UInt32[] { MSG_PRE_CONSISTENCY_RETURN }).ConfigureAwait(false);

                    var modifiedFields = responsesP3.buffer;
                    modifiedFields.first();
                    returnBuffer.first();

                    // Builds one row per reply row from the columns the first reply has, plus any
                    // columns only the second reply has. For example, a first-reply row [v, false]
                    // and a second-reply row [v, false, "desc"] give [v, false, "desc"].
                    var unmodifiedFields = new RPCBuffer();
                    while (!modifiedFields.eof)
                    {
                        for (int b=0; b <= modifiedFields.fieldCount-1; b++) 
                        {
                           if (b >= returnBuffer.fieldCount)
                             unmodifiedFields.writeFieldFromBuffer(b.Equals(0), modifiedFields, b);
                            else
                                unmodifiedFields.writeFieldFromBuffer(b.Equals(0), returnBuffer, b); 
                        }

                        returnBuffer.next();
                        modifiedFields.next();                      
                    }
                        

                    // The first additional header, read as bool, selects pre-pre-consistency. Any
                    // other pre-consistency post counts as plain pre-consistency. Only the
                    // matching map is cleared and refilled.
                    isPrePreConsistency = (pPreConsist && pAdditionalHeaders != null && (bool)pAdditionalHeaders[0]);
                    isPreConsistency = (pPreConsist && !isPrePreConsistency);
                    
                    unmodifiedFields.first();
                    //make sure FieldsModifiedByPreConsistency and FieldsModifiedByPrePreConsistency are cleared before filling it
                    if (isPrePreConsistency) FieldsModifiedByPrePreConsistency.Clear();
                    if (isPreConsistency) FieldsModifiedByPreConsistency.Clear();

                    foreach (var rec in unmodifiedFields)
                    {
                        // Row n corresponds to header n. The map stores the inverted second column
                        // under that header's field name.
                        var fieldArrayIdx = headersData.getRecord(rec.recordIndex)["providerHeaderFieldName"].asString;

                        bool lastRecModified = !rec[1].asBoolean;
                        if (isPrePreConsistency) FieldsModifiedByPrePreConsistency.Add(fieldArrayIdx, lastRecModified); 
                        if (isPreConsistency) FieldsModifiedByPreConsistency.Add(fieldArrayIdx, lastRecModified);

                        // null-enabled fields
                        if (!writeNullStatus || (rec[1].fieldType.isAllIntType() && !rec[1].asBoolean)) {
                            // The returned value goes into the edit record when null status is
                            // off, or when the second column is an integer-typed false. A string
                            // third column also sets the description column.
                            setFieldValue(_editRecord, rec.recordIndex, rec[0].asVariant);

                            // String fields may have descriptions
                            if (rec.fieldCount > 2 && rec[2].fieldType == RPCFieldType.dtString) {
                                setFieldDescription(_editRecord, rec.recordIndex, rec[2].asString);
                            }
                        }
                    }
                    // Returning false keeps the insert open so the adjusted values can be
                    // reviewed. The warnings come from the observation reply.
                    return (false, getWarnings(responses[1]));
                }

            }

            return (false, "Invalid response message.");
        }

        /// <summary>
        /// Serialises only changed fields into the update transaction, or into a pre-consistency
        /// check, and interprets the reply. When nothing changed and no workflow entry, custom
        /// transaction or pre-consistency check applies, it succeeds without sending anything.
        /// </summary>
        private async Task<(bool, string)>  postUpdate(bool pPreConsist, object[] pAdditionalHeaders = null) {
            if (!transactionsByType.TryGetValue(TransactionType.ttUpdate, out TransactionItem transaction)) {
                return (false, getTransactionNotFoundMsg(TransactionType.ttUpdate));
            }

            using (RPCBuffer updateBuffer = new RPCBuffer()) {

                UInt32 transactionId = (customTransactionId != INVALID_TRANSACTION_ID) ?
                                        customTransactionId : transaction.transactionId;

                // First record: the workflow entry id for inspectors (else -1) and the employee
                // id, plus the transaction id and additional headers for pre-consistency.
                updateBuffer.writeIntField(true, isWorkflowInspector ? workflowEntryId : -1);
                updateBuffer.writeIntField(false, client.employeeId);

                if (pPreConsist) {
                    updateBuffer.writeCardinalField(false, transactionId);
                    if ((pAdditionalHeaders?.Length ?? 0) > 0) {
                        updateBuffer.writeTypedFields(false, pAdditionalHeaders, null);
                    }
                }

                // The second record holds the keys that updateRecord stored.
                updateBuffer.writeTypedFields(true, _keys, null);

                foreach (var headerRec in headersData) {
                    var fieldName = headerRec["providerHeaderFieldName"].asString;
                    
                    var origField = _origRecord[fieldName];
                    var editedField = _editRecord[fieldName];

                    // A field is sent when its value or its null flag differs from the snapshot:
                    // value, header position and optional flag. Language values go in their own
                    // records and add the language byte last.
                    if (origField.CompareTo(editedField) != 0 || nullFieldStatus[fieldName].CompareTo(_origNullValues[fieldName]) != 0) {
                        updateBuffer.writeFieldFromRecord(true, _editRecord, fieldName);
                        updateBuffer.writeIntField(false, headerRec.recordIndex);

                        if (writeNullStatus) {
                            updateBuffer.writeBoolField(false, nullFieldStatus[fieldName]);
                        }
                    }

                    if (headerRec["providerHeaderLangId"].asInteger > 0)
                    {
                        foreach (var lang in _languageList)
                        {
                            var langFieldName = $"{fieldName}_LANG_{lang.languageId}";

                            origField = _origRecord[langFieldName];
                            editedField = _editRecord[langFieldName];

                            // don't send the language if neither its value nor its null status changed
                            if (origField.CompareTo(editedField) == 0 && nullFieldStatus[langFieldName].CompareTo(_origNullValues[langFieldName]) == 0)
                                continue;
                            
                            updateBuffer.writeFieldFromRecord(true, _editRecord, langFieldName);
                            updateBuffer.writeIntField(false, headerRec.recordIndex);

                            if (writeNullStatus)
                            {
                                updateBuffer.writeBoolField(false, nullFieldStatus[langFieldName]);
                            }

                            updateBuffer.writeByteField(false, (byte)lang.languageId);
                        }
                    }

                }

                // Check whether there are any fields which are not 'keys'
                if (workflowEntryId == -1 && customTransactionId == INVALID_TRANSACTION_ID && updateBuffer.recordCount <= 2 && !pPreConsist) { // Also need to consider we always send pFocusedEmployee
                    // With only the first record and the keys record written, no field changed, so
                    // the update counts as done.
                    return (true, "");
                }

                // The effective date goes into a final record tagged 999999.
                if (DateTimeExtension.isNotNull(effectiveHistoryDate)) {
                    updateBuffer.writeIntField(true, 999999);
                    updateBuffer.writeDateTimeField(false, effectiveHistoryDate);
                }

                RequestPair[] request = new RequestPair[2] {
                    new RequestPair( ( pPreConsist ) ? MSG_PRE_CONSISTENCY : transactionId, updateBuffer),
                    new RequestPair( MSG_GET_OBSERVATION, new RPCBuffer())
                };
                uint[] expectedMessages = { MSG_UPDATE_FAILED, MSG_UPDATED, MSG_NOT_FOUND, MSG_RETURN_ERROR, MSG_RETURN, MSG_ACCESS_DENIED, MSG_WORKFLOW_CANCEL, MSG_PRE_CONSISTENCY, MSG_GET_OBSERVATION };
                (var execResult, var responses, var msg) = await client.simpleTransactionExecute(remoteHandle, request, expectedMessages);
                if (execResult != ExecutionResult.reOK) {
                    return (false, msg);
                }

                if (responses[0].message == MSG_WORKFLOW_CANCEL) {
                    return (false, Translation.getValueFromResource("ProviderErrorWorkflowControlledTransaction", transactionId));
                }
                if (responses[0].message == MSG_ACCESS_DENIED) {
                    return (false, Translation.getValueFromResource("ProviderErrorAccessDenied"));
                }
                if (responses[0].message == MSG_NOT_FOUND) {
                    return (false, Translation.getValueFromResource("ProviderErrorNotFound"));
                }
                if (responses[0].message == MSG_UPDATE_FAILED) {
                    return (false, formatErrorBuffer("ProviderErrorUpdate", responses[0].buffer));
                }
                if (responses[0].message == MSG_RETURN_ERROR) {
                    return (false, formatErrorBuffer("ProviderErrorExecuteTransaction", responses[0].buffer, transactionId));
                }
                if (responses[0].message == MSG_UPDATED || responses[0].message == MSG_RETURN) {
                    //Update transaction now accepts returning local keys
                    RPCBuffer retbuf = responses[0].buffer;
                    // Returned keys replace _keys only when the reply has data. Otherwise the keys
                    // stored by updateRecord are used to locate.
                    if (retbuf.hasData) {
                        int index = 0;
                        _keys = new object[retbuf.fieldCount];
                        foreach (var rec in retbuf.currentRecord) {
                            _keys[index++] = rec.asVariant;
                        }
                    }
                    return (true, getWarnings(responses[1]));
                }
                else if (responses[0].message == MSG_PRE_CONSISTENCY) {
                    // Reply rows after the first carry value, header position and optional flag. A
                    // trailing 999999/date record is removed first.
                    var returnBuffer = responses[0].buffer;
                    returnBuffer.last(); //the field 999999 (if it exists) comes in the last record

                    if ((returnBuffer.fieldCount == 2) && returnBuffer.fieldType[0].isIntType() 
                            && returnBuffer.fieldAsInt[0] == 999999 && returnBuffer.fieldType[1].isDateType()) { //delete the last record 
                        returnBuffer.deleteRecord(); 
                    }
                    foreach (var rec in returnBuffer) {
                        if (rec.recordIndex != 0) { // First record will have 0 on first position
                            // null-enabled fields
                            if (!writeNullStatus || (rec.fieldCount > 2 && rec[2].fieldType.isAllIntType() && !rec[2].asBoolean)) {
                                // Applied when null status is off, or when the third column is an
                                // integer-typed false. Returns false below, so the update stays
                                // open.
                                setFieldValue(_editRecord, rec[1].asInteger, rec[0].asVariant);
                            }
                        }
                    }
                    return (false, getWarnings(responses[1]));
                }

            }

            return (false, "Invalid response message.");
        }

        /// <summary>
        /// Returns the observation text, or an empty string when the reply is of another kind or
        /// has no data.
        /// </summary>
        protected string getWarnings(RequestPair pResponse)
        {
            if (pResponse.message != MSG_GET_OBSERVATION)
                return "";

            if (!pResponse.buffer.hasData)
                return "";


            return pResponse.buffer.fieldAsString[0];
        }

        /// <summary>
        /// Deletes the browsed record through the ttDelete transaction, addressed by its current
        /// keys, and refreshes afterwards. Exceptions come back as (false, message).
        /// </summary>
        public async Task<(bool, string)> deleteRecord() {
            try {
                if (!canDelete) {
                    return (false, Translation.getValueFromResource("ProviderErrorCannotDelete"));
                }
                if (state != ProviderState.dsBrowse) {
                    return (false, Translation.getValueFromResource("ProviderErrorInvalidState"));
                }
                if (!transactionsByType.TryGetValue(TransactionType.ttDelete, out TransactionItem transaction) || !transaction.canDo) {
                    return (false, getTransactionNotFoundMsg(TransactionType.ttDelete));
                }

                _keys = getCurrentKeys();

                using (RPCBuffer deleteBuffer = new RPCBuffer()) {
                    // Workflow inspectors send their entry id and others send -1. The keys follow
                    // in a second record.
                    deleteBuffer.writeIntField(true, isWorkflowInspector ? workflowEntryId : -1); // For workflow providers
                    deleteBuffer.writeIntField(false, client.employeeId);
                    deleteBuffer.writeTypedFields(true, _keys, null);

                    uint[] expected = { MSG_DELETED, MSG_DELETE_FAILED, MSG_NOT_FOUND, MSG_ACCESS_DENIED, MSG_RETURN, MSG_RETURN_ERROR, MSG_DIALOG_RESULT };
                    // Uses the ttDelete transaction's own id. customTransactionId does not apply
                    // here.
                    var response = await client.transactionExecute(remoteHandle, transaction.transactionId, deleteBuffer, expected);

                    if (response.message == MSG_ACCESS_DENIED) {
                        return (false, Translation.getValueFromResource("ProviderErrorAccessDenied"));
                    }
                    if (response.message == MSG_NOT_FOUND) {
                        return (false, Translation.getValueFromResource("ProviderErrorNotFound"));
                    }
                    if (response.message == MSG_DELETE_FAILED) {
                        return (false, formatErrorBuffer("ProviderErrorDelete", response.buffer));
                    }
                    if (response.message == MSG_RETURN_ERROR) {
                        return (false, formatErrorBuffer("ProviderErrorExecuteTransaction", response.buffer, transaction.transactionId));
                    }
                    // A dialog-result reply still counts as success: data is refreshed and the
                    // reply text is returned formatted as a warning.
                    if (response.message == MSG_DIALOG_RESULT) { 
                        await refresh(true);
                        return (true, formatErrorBuffer("Warning", response.buffer));
                    }
                    if (response.message == MSG_DELETED || response.message == MSG_RETURN) {
                        // After deletion the data is refreshed, and the refresh message, or an
                        // empty string, is returned.
                        string msg = (await refresh(true)).Item2;
                        return (true, msg ?? "");
                    }
                    
                }

                return (false, "Invalid response message.");
            }
            catch (Exception err) {
                return (false, err.Message);
            }
        }

        /// <summary>
        /// Executes the CEP search transaction, given the fieldId and the target cep.
        /// Returns a buffer with all cep search data.
        /// </summary>
        /// <param name="fieldId"></param>
        /// <param name="cep"></param>
        /// <returns></returns>
        public async Task<(bool, RPCBuffer)> fetchCEPData(int fieldId, string cep)
        {
            // Sends the field id and the CEP text as one typed record and returns the reply
            // buffer. The flag is true whenever a reply arrives.
            using (RPCBuffer inputBuffer = new RPCBuffer()) {
                inputBuffer.writeTypedFields(true, new object[] { fieldId, cep }, new RPCFieldType[] { RPCFieldType.dtInteger, RPCFieldType.dtString });

                var responses = await client.transactionExecute(remoteHandle, MSG_CEP_SEARCH, inputBuffer, new UInt32[] { MSG_CEP_SEARCH });
                return (true, responses.buffer);
            }
        }

        /// <summary>
        /// Fetches the record identified by the given keys.
        /// </summary>
        /// <param name="pKeys"></param>
        public Task<(bool, string)> locateRecord(object[] pKeys, bool pContinueOnCapturedContext = false) {
            // Locating is a RefreshRecord fetch with the given keys.
            return fetchRecord(RecordDirection.RefreshRecord, pContinueOnCapturedContext, pKeys);
        }

        public Task<(bool, string)> refreshRecord(bool pContinueOnCapturedContext = false)
        {
            // Outside browse and update the keys are null, which setupFetchRecordRequest treats
            // like an empty key list.
            var pKeys = getCurrentKeys();
            return locateRecord(pKeys, pContinueOnCapturedContext);
        }

        /// <summary>
        /// Get the value of a field with the given fieldname, from within the current record
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <returns></returns>
        public object getFieldValueFromRecordsData(string pFieldName)
        {
            // Returns the value from the field's real column, or a boxed int 0 for unknown names.
            if (this.getFieldIdxByFieldName(pFieldName) >= 0)
            {
                var idx = headersData.fieldAsInt["providerHeaderRealIndex"];
                return recordsData.fieldAsVariant[idx];
            }
            else
                return 0;
        }

        /// <summary>
        /// Set by postInsert's pre-consistency branch and cleared by handleInitializeReturn. Each
        /// one selects which modified-fields map is refilled.
        /// </summary>
        public bool isPreConsistency { get; set; }
        public bool isPrePreConsistency { get; set; }
        #endregion
    }
}
