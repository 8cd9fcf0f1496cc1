/*
 * Drives a remote grid through the RPC client, using protected overrides as the hooks the base
 * RemoteDataComponent calls. Initialization sends the init buffer, a header request and, if asked,
 * a first-page request together, then builds the recordsData columns from the header reply. Paging
 * sends one navigation code, preceded by a requery request after a refresh. Filtering, record
 * counting and blob fetches are separate transactions. Calls share eof, _getFirstPage (set by
 * initialize(bool), read during initialization) and _sendRefresh (set by refresh, cleared by the
 * next fetch reply).
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using PelneRix.Client;
using PelneRix.Buffer;
using PelneRix.Utils;
using PelneRix.BufferRecord;

namespace PelneRix.RemoteComponents.DalriNex
{
    public class ApBaseGridRemote : RemoteDataComponent, IDalriNexService
    {
        /// <summary>
        /// Navigation codes sent as the single int of a page request (message 1879056391u);
        /// setupFetchRecordRequest maps each RecordDirection to one of them, and initialization
        /// uses FIRST_PAGE.
        /// </summary>
        private const int FIRST_PAGE = -2;
        private const int PRIOR_PAGE = -1;
        private const int NEXT_PAGE = 1;
        private const int LAST_PAGE = 2;

        /// <summary>
        /// Fixed by the constructor and exposed only through controlPaging.
        /// </summary>
        private bool _controlPaging = false;
        /// <summary>
        /// Decides whether the init batch carries a third, first-page request and whether
        /// handleInitializeReturn reads its reply.
        /// </summary>
        private bool _getFirstPage = false;

        /// <summary>
        /// INIT is the value written into the requery request that the first fetch after a refresh
        /// sends.
        /// </summary>
        private const int INIT = 0;
        private const int HEADER = 1;
        private const int PAGE = 2;

        public int queryId { get; set; }

        /// <summary>
        /// Reset by setupInitializeRequests and clearData; set when reply 1879056413u answers a
        /// page request, during initialization or a fetch.
        /// </summary>
        public bool eof { get; private set; } = false;
        public bool useShortCaption { get; set; }

        public bool controlPaging
        {
            get => _controlPaging;
        }

        /// <summary>
        /// Cleared in handleFetchRecordReturn whatever the reply, so only the first fetch after a
        /// refresh sends the requery.
        /// </summary>
        private bool _sendRefresh = false;
        /// <summary>
        /// Not written by this class; DalriNexRemote puts it first in the init buffer.
        /// </summary>
        public int maxPage { get; set; } = 10;

        /// <summary>
        /// Sent with blob requests only when positive; the default of -1 leaves it out.
        /// </summary>
        public int thumbnailSize { get; set; } = -1;

        /// <summary>
        /// Filled by buildHeaders from the first header record, taking every field after index 0;
        /// cleared on each rebuild.
        /// </summary>
        public List<int> describeIndex { get; } = new List<int>();

        /// <summary>
        /// Declares the ten header columns in order; buildHeaders copies each header reply record
        /// into them by position, so field i of a reply lands in column i.
        /// </summary>
        public ApBaseGridRemote(IRPCClientService pClient, string pClassname, string pContext, bool pControlPaging = false) : base(pClient, pClassname, pContext)
        {
            _controlPaging = pControlPaging;

            headersData.setFieldNameAndType(0, "gridHeaderCaption", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(1, "gridHeaderSize", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(2, "gridHeaderDataType", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(3, "gridHeaderDecimals", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(4, "gridHeaderMask", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(5, "gridHeaderKeyIndex", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(6, "gridHeaderBackgroundColor", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(7, "gridHeaderForegroundColor", RPCFieldType.dtInteger, null);
            headersData.setFieldNameAndType(8, "gridHeaderShortCaption", RPCFieldType.dtString, null);
            headersData.setFieldNameAndType(9, "gridHeaderFieldName", RPCFieldType.dtString, null);
        }

        /// <summary>
        /// Attaches to an existing remote object by handle: the class name is empty, and the handle
        /// is set after the chained constructor has run.
        /// </summary>
        public ApBaseGridRemote(IRPCClientService pClient, uint pRemoteHandle, string pContext, bool pControlPaging = false) : this(pClient, string.Empty, pContext, pControlPaging)
        {
            remoteHandle = pRemoteHandle;
        }

        /// <summary>
        /// Left empty, so this grid adds no leading fields to the init buffer; DalriNexRemote
        /// overrides it.
        /// </summary>
        protected override void initBufferBeforeParams(RPCBuffer pInitBuffer) { }

        protected override void initBufferAfterParams(RPCBuffer pInitBuffer) { }

        /// <summary>
        /// Builds the init batch from the init buffer, a header request holding one true bool and,
        /// with _getFirstPage, a FIRST_PAGE request; false gives two pairs and true gives three.
        /// The third array, returned as the error replies, is a subset of the expected replies.
        /// </summary>
        protected override (RequestPair[], uint[], uint[]) setupInitializeRequests(RPCBuffer pInitBuffer)
        {
            // Cleared so a reinitialized grid can page again.
            eof = false;

            var lSetupGridCompleteRequest = new RequestPair[_getFirstPage ? 3 : 2];
            lSetupGridCompleteRequest[0] = new RequestPair(1879056385u, pInitBuffer);

            var lHeaderBuffer = new RPCBuffer();
            lHeaderBuffer.writeBoolField(true, true);
            lSetupGridCompleteRequest[1] = new RequestPair(1879056388u, lHeaderBuffer);

            if (_getFirstPage)
            {
                var lNavDir = new RPCBuffer();
                lNavDir.writeIntField(true, FIRST_PAGE);
                lSetupGridCompleteRequest[2] = new RequestPair(1879056391u, lNavDir);
            }

            var lResponsesMessages = new uint[] {
                1879056386u, 1879056387u, 1879056456u, 1879121925u, 1879056390u,
                1879056389u, 1879056402u, 1879056413u, 1879056401u
            };

            var lErrorMessages = new uint[] {
                1879056387u, 1879056456u
            };

            return (lSetupGridCompleteRequest, lResponsesMessages, lErrorMessages);
        }

        /// <summary>
        /// Checks run in a fixed order. A 1879056389u header reply fails with its first string
        /// field, and then a 1879056401u page reply fails the same way. Otherwise the headers are
        /// built and, unless the page reply was 1879056413u, the records of a 1879056402u page are
        /// added.
        /// </summary>
        protected override (bool, string) handleInitializeReturn(RequestPair[] pRequestPairs)
        {
            if (pRequestPairs[1].message == 1879056389u)
            {
                return (false, pRequestPairs[1].buffer.fieldAsString[0]);
            }

            if (_getFirstPage && pRequestPairs[2].message == 1879056401u)
            {
                return (false, pRequestPairs[2].buffer.fieldAsString[0]);
            }

            if (_getFirstPage && pRequestPairs[2].message == 1879056413u)
                eof = true;

            // Headers go first because buildHeaders sets the column names and types on
            // recordsData.
            buildHeaders(pRequestPairs[1].buffer);

            if (!eof && _getFirstPage && pRequestPairs[2].message == 1879056402u)
                addRecords(pRequestPairs[2].buffer);

            return (true, "");
        }

        public int remoteObjectEdit { get; private set; }

        /// <summary>
        /// The first record carries indices: field 0 becomes remoteObjectEdit and the rest go to
        /// describeIndex. Each later record describes one column. It is appended to headersData,
        /// and then a recordsData column is defined at headersData.recNo, named by
        /// gridHeaderFieldName or, when that is empty, by gridHeaderCaption. For example, an empty
        /// field name with caption "Total" gives a column named "Total".
        /// </summary>
        private void buildHeaders(RPCBuffer pHeaders)
        {
            // Chooses only the display caption; the column-name fallback below still uses the full
            // caption.
            string lField = useShortCaption ? "gridHeaderShortCaption" : "gridHeaderCaption";

            headersData.rewrite(false);

            describeIndex.Clear();

            pHeaders.first();
            foreach (var lItem in pHeaders.currentRecord)
                if (lItem.fieldIndex == 0)
                    remoteObjectEdit = lItem.asInteger;
                else
                    describeIndex.Add(lItem.asInteger);

            // Counts columns from 0 in header order and is passed along in each column's extra
            // info.
            var lColIndex = 0;

            pHeaders.next();
            while (!pHeaders.eof)
            {
                headersData.appendTypedRecord(null);
                var lIndex = 0;
                foreach (var lItem in pHeaders.currentRecord)
                    headersData.setFieldFromBuffer(lIndex++, lItem, false);

                var lType = headersData.fieldAsInt["gridHeaderDataType"];
                // The extra info carries the chosen caption, the mask, the decimals, the remote
                // data type and the client's language id.
                var lExtra = new RPCFieldExtraInfo(null, headersData.fieldAsString[lField], headersData.fieldAsString["gridHeaderMask"], false, false, lColIndex++, headersData.fieldAsInt["gridHeaderDecimals"], lType, client.language.getLanguageId());
                recordsData.setFieldNameAndType(headersData.recNo, string.IsNullOrEmpty(headersData.fieldAsString["gridHeaderFieldName"]) ? headersData.fieldAsString["gridHeaderCaption"] : headersData.fieldAsString["gridHeaderFieldName"], RPCBuffer.tallarioToRpcFieldType(lType), lExtra);

                pHeaders.next();
            }
        }

        /// <summary>
        /// Also clears eof so that paging starts over after a refresh or a filter.
        /// </summary>
        protected override void clearData()
        {
            base.clearData();
            eof = false;
        }

        /// <summary>
        /// A direction other than First, Next, Prior or Last leaves the navigation buffer with no
        /// field. After a refresh the batch is a requery with INIT followed by the page request.
        /// </summary>
        protected override (RequestPair[], uint[]) setupFetchRecordRequest(RecordDirection pDirection, object[] pKeys)
        {
            var responseMessagesForFetch = new uint[] { 1879056399u, 1879056402u, 1879056413u, 1879056401u };

            var lNavDir = new RPCBuffer();
            switch (pDirection)
            {
                case RecordDirection.First:
                    lNavDir.writeIntField(true, FIRST_PAGE);
                    break;
                case RecordDirection.Next:
                    lNavDir.writeIntField(true, NEXT_PAGE);
                    break;
                case RecordDirection.Prior:
                    lNavDir.writeIntField(true, PRIOR_PAGE);
                    break;
                case RecordDirection.Last:
                    lNavDir.writeIntField(true, LAST_PAGE);
                    break;
            }

            RequestPair[] lRequestPairs;

            if (_sendRefresh)
            {
                var lWhereFrom = new RPCBuffer();
                lWhereFrom.writeIntField(true, INIT);

                lRequestPairs = new RequestPair[] {
                    new RequestPair(1879056398u, lWhereFrom),
                    new RequestPair(1879056391u, lNavDir)
                };
            }
            else
                lRequestPairs = new RequestPair[] {
                    new RequestPair(1879056391u, lNavDir)
                };

            return (lRequestPairs, responseMessagesForFetch);
        }

        /// <summary>
        /// Returns success, error text and whether the page brought records; only reply 1879056402u
        /// reports records.
        /// </summary>
        protected override (bool, string, bool) handleFetchRecordReturn(RequestPair[] pRequestPairs, RecordDirection pDirection)
        {
            // The page reply is the last pair; a requery reply may come before it.
            _sendRefresh = false;
            var lPage = pRequestPairs[pRequestPairs.Length - 1];
            if (lPage.message == 1879056402u)
                return (true, "", true);
            // End of data is a success that adds no records, as in handleInitializeReturn.
            if (lPage.message == 1879056413u)
            {
                eof = true;
                return (true, "", false);
            }
            // Any other reply, such as 1879056401u, fails with its first string field as the
            // message.
            return (false, lPage.buffer.fieldAsString[0], false);
        }
         
        /// <summary>
        /// The first flag is true for "null" in any case, for blank text, or for a "blob_" prefix;
        /// the second is true only for "null". So "NULL" gives (true, true), "" gives (true,
        /// false), "blob_7" gives (true, false), "abc" gives (false, false).
        /// </summary>
        protected override (bool, bool) checkBlobStr(string pValue)
        {
            var lIsNull = string.Equals("null", pValue, StringComparison.OrdinalIgnoreCase);
            return (lIsNull || string.IsNullOrWhiteSpace(pValue) || pValue.StartsWith("blob_", StringComparison.OrdinalIgnoreCase), lIsNull);
        }

        /// <summary>
        /// The request holds the field index, the record index, a flag that is true when the
        /// column's remote type is 15, 17 or 18, and the thumbnail size when positive. 1879056427u
        /// is both the expected reply and the error reply.
        /// </summary>
        protected override (RequestPair, uint[], uint) setupBlobFetchRequest(RPCField pField)
        {
            var lRecord = pField.record;
            var lBuffer = pField.buffer;
            var lFieldIndex = pField.fieldIndex;

            var lFieldInfo = lBuffer.getFieldInfo(lFieldIndex);
            // With no field info or no extra info the type is 0, so the flag is false.
            int lApType = lFieldInfo?.extraInfo?.tallarioType ?? 0;

            var lBlobBuffer = new RPCBuffer();
            lBlobBuffer.writeIntField(true, lFieldIndex);
            lBlobBuffer.writeIntField(false, lRecord.recordIndex);

            lBlobBuffer.writeBoolField(false, lApType == 15 || lApType == 17 || lApType == 18);
            if (thumbnailSize > 0)
                lBlobBuffer.writeIntField(false, thumbnailSize);

            var lBlobParams = new RequestPair(1879056426u, lBlobBuffer);
            var lBlobMessages = new uint[] { 1879056427u };
            var lBlobErrorMessage = 1879056427u;

            return (lBlobParams, lBlobMessages, lBlobErrorMessage);
        }

        /// <summary>
        /// _getFirstPage must be set before initialize() because the init hooks read it. The record
        /// count is fetched only after a successful initialization, and its result replaces the
        /// pair returned.
        /// </summary>
        public async Task<(bool, string)> initialize(bool pGetFirstPage)
        {
            _getFirstPage = pGetFirstPage;
            var (lResult, lMsg) = await initialize().ConfigureAwait(false);
            if (lResult)
                (lResult, lMsg) = await getGridRecordCount();

            return (lResult, lMsg);
        }

        protected override bool shouldIncludeInitializationOnSetParams()
        {
            return true;
        }
        /// <summary>
        /// Parameters go out as 1879056392u, and 1879056393u serves as both the expected reply and
        /// the error reply.
        /// </summary>
        protected override (uint, uint[], uint) getSetupParamsMessages()
        {
            var lResponsesMessages = new uint[] { 1879056393u };
            var lErrorMessages = 1879056393u;
            var lMessageToSendParams = 1879056392u;

            return (lMessageToSendParams, lResponsesMessages, lErrorMessages);
        }

        /// <summary>
        /// Data is cleared and _sendRefresh set before getFirstRecord, so that fetch carries the
        /// requery request.
        /// </summary>
        protected override Task<(bool, string)> getRefreshTask(bool pContinueOnCapturedContext)
        {
            clearData();
            _sendRefresh = true;
            return getFirstRecord(pContinueOnCapturedContext);
        }

        /// <summary>
        /// Sends the filter, or an empty buffer when it is null. Replies 1879056405u and
        /// 1879056407u clear the data and reload from the first page, returning that fetch's
        /// result; other replies fail with their first string field. Exceptions become (false,
        /// message).
        /// </summary>
        public override async Task<(bool, string)> filter(RPCBuffer pFilterInfo, bool pContinueOnCapturedContext = false)
        {
            try
            {
                var lResponseMessages = new uint[] { 1879056405u, 1879056404u, 1879056407u, 1879056408u };
                var lRetBuffer = await client.transactionExecute(remoteHandle, 1879056447u, pFilterInfo ?? new RPCBuffer(), lResponseMessages).ConfigureAwait(pContinueOnCapturedContext);
                if (lRetBuffer.message == 1879056405u || lRetBuffer.message == 1879056407u)
                {
                    clearData();
                    return await getFirstRecord(pContinueOnCapturedContext).ConfigureAwait(pContinueOnCapturedContext);
                }

                return (false, lRetBuffer.buffer.fieldAsString[0]);
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        /// <summary>
        /// Zero after an unexpected reply or an exception in getGridRecordCount.
        /// </summary>
        public int gridRecordCount { get; private set; }

        /// <summary>
        /// Asks with an empty buffer and reads the first int of the first record from reply
        /// 1879056425u; any other reply still counts as success, with a count of 0.
        /// </summary>
        private async Task<(bool, string)> getGridRecordCount()
        {
            try
            {
                using (var buf = new RPCBuffer())
                {
                    var lResponseMessages = new uint[] { 1879056425u };
                    // Resumes on the captured context, unlike the initialize call that precedes
                    // it.
                    var lRetBuffer = await client.transactionExecute(remoteHandle, 1879056424u, buf, lResponseMessages).ConfigureAwait(true);

                    if (lRetBuffer.message == 1879056425u)
                    {
                        lRetBuffer.buffer.first();
                        gridRecordCount = lRetBuffer.buffer.fieldAsInt[0];
                    }
                    else
                        gridRecordCount = 0;
                    return (true, "");
                }
            }
            catch (Exception e)
            {
                gridRecordCount = 0;
                return (false, e.Message);
            }
        }
    }
}
