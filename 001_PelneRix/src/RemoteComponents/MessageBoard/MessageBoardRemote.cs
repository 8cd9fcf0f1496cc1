/*
 * Loads a message board from the server in one batched remote transaction and exposes the results
 * as bindable buffers. initialize sends the batch and builds a sorted icon lookup from one reply.
 * It then copies the message records, giving each an icon code from that lookup, and fills the
 * dashboard list and the onboarding count. For non-manager users whose work area holds the
 * timesheet object, it opens a second short transaction for the timesheet summary. The handle of
 * the first transaction stays in remoteHandle, which sendMessageReadingReceipt reuses.
 * afterTerminate empties the record and icon buffers.
 */
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.RemoteComponents.WorkArea;
using PelneRix.Utils;
using System;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.MessageBoard
{
    public class MessageBoardRemote : RemoteBaseComponent, IMessageBoardService
    {
        /// <summary>
        /// Optional, and may be null. It only decides whether initialize fetches the timesheet
        /// summary.
        /// </summary>
        private WorkArea.WorkArea _workArea;

        #region Buffers
        /// <summary>
        /// One row per board message, with field layout fixed by initializeRecordsBuffer.
        /// fillRecordsBuffer copies server fields into it by position, so index order must match
        /// the server reply.
        /// </summary>
        public BindableBuffer recordsBuffer { get; set; } = new BindableBuffer();
        /// <summary>
        /// Holds a single summary row for the timesheet portlet. initialize appends it in both
        /// branches: real values or placeholders.
        /// </summary>
        public BindableBuffer timesheetPortletSummary { get; private set; } = new BindableBuffer();
        #endregion

        #region Dashboard Buffer

        public BindableBuffer dashboardList { get; } = new BindableBuffer();

        #endregion

        /// <summary>
        /// Lookup table from a structure-level code (field 0) to an icon code (field 1). It is
        /// sorted into index "idx0" before any record is filled.
        /// </summary>
        private RPCBuffer _iconsCodes = new RPCBuffer();

        /// <summary>
        /// Defaults target the "QueryDashboardProvider" server class with an empty context. Buffer
        /// layouts are defined here, before any data can arrive.
        /// </summary>
        public MessageBoardRemote(IRPCClientService pClient, string pServerClass = "QueryDashboardProvider",
            string pServerContext = "", WorkArea.WorkArea pWorkArea = null) :
            base(pClient, pServerClass, pServerContext)
        {

            initializeRecordsBuffer();

            // Field positions 0 to 5 are the names initialize later writes by name. Renaming one
            // here means renaming it there too.
            timesheetPortletSummary.setFieldNameAndType(0, "sinal", RPCFieldType.dtString);
            timesheetPortletSummary.setFieldNameAndType(1, "value", RPCFieldType.dtString);
            timesheetPortletSummary.setFieldNameAndType(2, "isVisible", RPCFieldType.dtBoolean);
            timesheetPortletSummary.setFieldNameAndType(3, "idMonth", RPCFieldType.dtInteger);
            timesheetPortletSummary.setFieldNameAndType(4, "month", RPCFieldType.dtString);
            timesheetPortletSummary.setFieldNameAndType(5, "year", RPCFieldType.dtInteger);

            _workArea = pWorkArea;
        }

        /// <summary>
        /// Set from the fifth reply of initialize, or refreshed alone by getOnboardingQty. It is 0
        /// when that reply is missing or has no fields.
        /// </summary>
        public int onboardingQty { get; set; }

        #region Private Functions
        // records buffer field definitions.
        private void initializeRecordsBuffer()
        {
            recordsBuffer.setFieldNameAndType(0,  "cdiMural",               RPCFieldType.dtInteger);
            recordsBuffer.setFieldNameAndType(1,  "dsbFoto",                RPCFieldType.dtByteArray);
            recordsBuffer.setFieldNameAndType(2,  "dtdExibicaoInicio",      RPCFieldType.dtDateTime);
            recordsBuffer.setFieldNameAndType(3,  "oplReciboLeitura",       RPCFieldType.dtBoolean);
            recordsBuffer.setFieldNameAndType(4,  "cdiNivelEstrutura",      RPCFieldType.dtInteger);
            recordsBuffer.setFieldNameAndType(5,  "dssMuralAviso",          RPCFieldType.dtString);
            recordsBuffer.setFieldNameAndType(6,  "dssTextoMural",          RPCFieldType.dtString);
            recordsBuffer.setFieldNameAndType(7,  "cdiObjetoLinkado",       RPCFieldType.dtInteger);
            recordsBuffer.setFieldNameAndType(8,  "cosParametroGenerico",   RPCFieldType.dtString);
            recordsBuffer.setFieldNameAndType(9,  "dssObjeto",              RPCFieldType.dtString);
            recordsBuffer.setFieldNameAndType(10, "oplWTF",                 RPCFieldType.dtBoolean);
            recordsBuffer.setFieldNameAndType(11, "cdiTipoMuralAviso",      RPCFieldType.dtInteger);
            recordsBuffer.setFieldNameAndType(12, "dssLink",                RPCFieldType.dtString);
            recordsBuffer.setFieldNameAndType(13, "dssNomeClasse",          RPCFieldType.dtString);
            recordsBuffer.setFieldNameAndType(14, "nuiChave",               RPCFieldType.dtInteger);
            recordsBuffer.setFieldNameAndType(15, "dssHtmlTextMural",       RPCFieldType.dtString);
            recordsBuffer.setFieldNameAndType(16, "cosIconeMural",          RPCFieldType.dtString);
        }

        // icons codes buffer field definition.
        private void prepareIconsBuffer(RPCBuffer pIcons)
        {
            // Copies every row of the reply field by field. The first argument, i == 0, is true
            // only for the first field of each row.
            pIcons.first();

            while (!pIcons.eof)
            {
                for (int i = 0; i < pIcons.fieldCount; i++)
                    _iconsCodes.writeFieldFromBuffer(i == 0, pIcons, i);

                pIcons.next();
            }

            // sort by message code
            int[] fieldsIndices = { 0 };

            // Builds index "idx0" on field 0 in ascending order. intFindKey in fillRecordsBuffer
            // searches this index, so this must run first.
            _iconsCodes.sort("idx0", fieldsIndices, true, false, false);
        }

        /// <summary>
        /// Appends one typed row per server record and copies its fields by position.
        /// </summary>
        private void fillRecordsBuffer(RPCBuffer pRecords)
        {
            pRecords.first();

            while (!pRecords.eof)
            {
                recordsBuffer.appendTypedRecord();

                for (int i = 0; i < pRecords.fieldCount; i++)
                    recordsBuffer.fieldAsVariant[i] = pRecords.fieldAsVariant[i];

                // Tries the record's cdiNivelEstrutura first and falls back to key 0. || skips the
                // second search when the first hits. After a hit, field 1 of the found icon row
                // overwrites cosIconeMural. Example: level 7 is absent but 0 is present, so the
                // record gets the icon of 0. If neither is found, the copied server value stays.
                if (_iconsCodes.intFindKey("idx0", new int[] { recordsBuffer.fieldAsInt["cdiNivelEstrutura"] }) ||
                    _iconsCodes.intFindKey("idx0", new int[] { 0 }))
                    recordsBuffer.fieldAsString["cosIconeMural"] = _iconsCodes.fieldAsString[1];

                pRecords.next();
            }
        }

        /// <summary>
        /// Copies the reply, then renames its first two fields to id and descr. Whatever names the
        /// server sent for them are replaced.
        /// </summary>
        private void fillDashboardList(RPCBuffer pData)
        {
            dashboardList.copyFromBuffer(pData, true);
            dashboardList.setFieldNameAndType(0, "id", RPCFieldType.dtInteger);
            dashboardList.setFieldNameAndType(1, "descr", RPCFieldType.dtString);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Returns (false, message) instead of throwing. initialized becomes true only on the
        /// success paths, so a failed call can be retried.
        /// </summary>
        public override async Task<(bool, string)> initialize()
        {
            if (initialized)
                return (false, "Already initialized.");

            try
            {
                RPCBuffer params_ = new RPCBuffer();

                // Two boolean parameters for the setParametros request: true, then false, written
                // with flags true and false.
                params_.writeBoolField(true, false);
                params_.writeBoolField(false, true);

                RequestPair[] requests = new RequestPair[]
                {
                    new RequestPair(RemoteMessageName.execSignal, new RPCBuffer()),
                    new RequestPair(RemoteMessageName.getMuralAvisos, new RPCBuffer()),
                    new RequestPair(RemoteMessageName.setParametros, params_),
                    new RequestPair(RemoteMessageName.getColunas, new RPCBuffer()),
                    new RequestPair(RemoteMessageName.getOnboardingQty, new RPCBuffer())
                };

                // The execution list has its own order, separate from the request array. The code
                // below reads the returned pairs by position, so any change to these lists must
                // keep the reads at indexes 1 to 4 in step.
                uint[] executeMessages = { RemoteMessageName.execSignal, RemoteMessageName.setParametros,
                    RemoteMessageName.getMuralAvisos, RemoteMessageName.getColunas, RemoteMessageName.getOnboardingQty };

                var (result, handle, requests_, resultString) =
                     await client.simpleTransactionExecute(serverClass, serverContext, requests, executeMessages).ConfigureAwait(true);

                // Kept even if the result is not OK. sendMessageReadingReceipt sends later
                // messages on this handle.
                remoteHandle = handle;

                // On failure, the error text comes from field 0 of the first returned buffer if
                // any pair came back. Otherwise it comes from the transaction's result string.
                if (result == ExecutionResult.reOK)
                {
                    // Each length check lets a short reply leave the remaining buffers untouched
                    // instead of throwing. The icon step at index 1 must come before the record
                    // step at index 2.
                    if (requests_.Length > 1)
                        prepareIconsBuffer(requests_[1].buffer);

                    if (requests_.Length > 2)
                        fillRecordsBuffer(requests_[2].buffer);

                    if (requests_.Length > 3)
                        fillDashboardList(requests_[3].buffer);

                    onboardingQty = (requests_.Length > 4 && requests_[4].buffer.fieldCount > 0) ? requests_[4].buffer.fieldAsInt[0] : 0;


                    // The timesheet summary is fetched only when the user is not a manager, a work
                    // area was given, and it can locate the TIMESHEET object. In every other case,
                    // placeholders are written.
                    if (!client.isManager && _workArea != null && _workArea.locateObject(ObjectsConstants.TIMESHEET) != null)
                    {
                        // If this fetch fails, initialize returns its error text and initialized
                        // stays false, though the board buffers are already filled.
                        var (resultTimesheet, resultDescriptionTimesheet, bufferTimesheet) = await getTimesheetPortletValue();

                        if (resultTimesheet)
                        {
                            timesheetPortletSummary.appendTypedRecord();
                            // Reply field 1 goes to sinal and field 0 to value, a different order
                            // from the summary layout.
                            timesheetPortletSummary.fieldAsString["sinal"] = bufferTimesheet.fieldAsString[1];
                            timesheetPortletSummary.fieldAsString["value"] = bufferTimesheet.fieldAsString[0];

                            // Replies with only two fields get defaults: visible, month id 0,
                            // empty month, and year 0.
                            if (bufferTimesheet.fieldCount > 2)
                            {
                                timesheetPortletSummary.fieldAsBool["isVisible"] = bufferTimesheet.fieldAsBool[2];
                                timesheetPortletSummary.fieldAsInt["idMonth"] = bufferTimesheet.fieldAsInt[3];
                                timesheetPortletSummary.fieldAsString["month"] = bufferTimesheet.fieldAsString[4];
                                timesheetPortletSummary.fieldAsInt["year"] = bufferTimesheet.fieldAsInt[5];
                            }
                            else
                            {
                                timesheetPortletSummary.fieldAsBool["isVisible"] = true;
                                timesheetPortletSummary.fieldAsInt["idMonth"] = 0;
                                timesheetPortletSummary.fieldAsString["month"] = "";
                                timesheetPortletSummary.fieldAsInt["year"] = 0;
                            }
                            initialized = true;

                            return (true, "");
                        }
                        else
                            return (false, resultDescriptionTimesheet);
                    }
                    else
                    {
                        // Only sinal and value are written here, value as "00:00". The other
                        // summary fields are not assigned.
                        timesheetPortletSummary.appendTypedRecord();

                        timesheetPortletSummary.fieldAsString["sinal"] = "";
                        timesheetPortletSummary.fieldAsString["value"] = "00:00";
                    }

                    initialized = true;

                    return (true, "");
                }
                else
                    return (false, (requests_.Length > 0) ? requests_[0].buffer.fieldAsString[0] : resultString);
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        /// <summary>
        /// Runs a one-message transaction and takes the count from field 0 of the first returned
        /// pair. Any exception on the way, an index error included, comes back as (false, message).
        /// </summary>
        public async Task<(bool success, string errorMessage)> getOnboardingQty()
        {
            try
            {
                RequestPair[] requests = new RequestPair[]
                    {
                        new RequestPair(RemoteMessageName.getOnboardingQty, new RPCBuffer())
                    };

                uint[] executeMessages = { RemoteMessageName.getOnboardingQty };


                var (result, handle, requests_, resultString) =
                         await client.simpleTransactionExecute(serverClass, serverContext, requests, executeMessages).ConfigureAwait(true);

                // Replaces the handle kept from initialize with this transaction's handle.
                remoteHandle = handle;

                onboardingQty = requests_[0].buffer.fieldAsInt[0];

                return (true, "");
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        /// <summary>
        /// Calls rewrite on the record and icon buffers. The dashboard list and timesheet summary
        /// are not touched here.
        /// </summary>
        protected override void afterTerminate()
        {
            base.afterTerminate();

            recordsBuffer.rewrite();
            _iconsCodes.rewrite();
        }

        /// <summary>
        /// Sends a reading receipt for a message to the server.
        /// </summary>
        /// <param name="pIdMessage">Message id.</param>
        public async Task<(bool success, string errorMessage)> sendMessageReadingReceipt(int pIdMessage, bool pContinueOnCapturedContext = false)
        {
            uint[] executeMessages = new uint[] { RemoteMessageName.setMarcarLeituraMural };

            RPCBuffer buffer = new RPCBuffer();

            buffer.writeIntField(true, pIdMessage);

            try
            {
                RequestPair req = await client.transactionExecute(remoteHandle,
                    RemoteMessageName.setMarcarLeituraMural, buffer, executeMessages).ConfigureAwait(pContinueOnCapturedContext);

                return (req.message == RemoteMessageName.setMarcarLeituraMural, "");
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        #region Timesheet
        /// <summary>
        /// Uses its own transaction on the "TimesheetMobile" class with an empty context, separate
        /// from remoteHandle. It returns the second returned pair's buffer when the result is OK.
        /// </summary>
        private async Task<(bool success, string errorMessage, RPCBuffer buffer)> getTimesheetPortletValue()
        {
            RequestPair[] requests = new RequestPair[]
            {
                new RequestPair(RemoteMessageName.execSignal, new RPCBuffer()),
                new RequestPair(RemoteMessageName.timesheetPortletValue, new RPCBuffer())
            };

            uint[] executeMessages = new uint[] { RemoteMessageName.timesheetPortletValue, RemoteMessageName.execSignal };

            // uint.MaxValue marks that no transaction handle was obtained. If the execute call
            // throws, the finally block skips terminate, and the exception reaches initialize's
            // catch.
            uint handle = uint.MaxValue;

            RequestPair[] requests_ = null;
            string resultString = string.Empty;
            try
            {
                var (result, handle_, requests__, resultString_) =
                             await client.simpleTransactionExecute("TimesheetMobile", "", requests, executeMessages).ConfigureAwait(true);

                handle = handle_;

                requests_ = requests__;
                resultString = resultString_;

                if (result == ExecutionResult.reOK)
                {
                    RPCBuffer bufferRequest = requests_[1].buffer;

                    return (true, "", bufferRequest);
                }
                else
                {
                    return (false, resultString, null);
                }
            }
            finally
            {
                // The transaction is terminated after the buffer reference has been taken. The
                // caller reads the summary values from that returned buffer.
                if (handle != uint.MaxValue)
                    await client.transactionTerminate(handle).ConfigureAwait(true);
            }
        }
        #endregion
        #endregion
    }
}
