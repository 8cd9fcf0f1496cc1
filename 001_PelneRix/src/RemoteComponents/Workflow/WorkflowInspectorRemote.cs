/*
 * Client-side proxy for a workflow inspector provider that talks to the server through RPC message
 * codes on a shared remoteHandle. During initialization it adds five extra requests to the base
 * batch and records where each one sits. When the batch returns, it parses each reply in that same
 * order and stops at the first mismatched reply code. The parsed state, such as the base field
 * index, vacation indices, insert/update/delete permissions, per-header visibility flags, button
 * switches, disabled forms and child forms, is kept in properties that later on-demand calls read.
 * Those calls cover step validation, scope lookup, transactions (cached per entry id, or delegated
 * to an owner grid), prior values and original defaults. Attachments use named web actions keyed
 * by the handle text.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;
using PelneRix.RemoteComponents.ApProvider;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.Workflow
{
    public class WorkflowInspectorRemote : ApProviderRemote, IWorkflowInspectorService
    {
        /// <summary>
        /// Where a *_RETURN constant equals its request constant, the reply must carry the same
        /// code as the request; the field permission, transactions and scope pairs expect a
        /// different reply code. The last three INITIALIZE_EVENTS codes are extra replies that
        /// loadOriginalValues accepts and maps to failures.
        /// </summary>
        private const uint MSG_WORKFLOW_STEP_VALIDATE = 1896153357u;
        private const uint MSG_WORKFLOW_FIELD_BASE = 1879052324u;
        private const uint MSG_WORKFLOW_FIELD_BASE_RETURN = 1879052324u;
        private const uint MSG_WORKFLOW_IS_VACATION = 1896051349u;
        private const uint MSG_WORKFLOW_IS_VACATION_RETURN = 1896051349u;
        private const uint MSG_WORKFLOW_MULTI_COL = 1879052326u;
        private const uint MSG_WORKFLOW_MULTI_COL_RETURN = 1879052326u;
        private const uint MSG_WORKFLOW_FIELD_PERMISSION = 1879052322u;
        private const uint MSG_WORKFLOW_FIELD_PERMISSION_RETURN = 1879052323u;
        private const uint MSG_WORKFLOW_INITIALIZE_CHILD_FORMS = 1879076872u;
        private const uint MSG_WORKFLOW_INITIALIZE_CHILD_FORMS_RETURN = 1879076872u;
        private const uint MSG_WORKFLOW_TRANSACTIONS = 1879052320u;
        private const uint MSG_WORKFLOW_TRANSACTIONS_RETURN = 1879052321u;
        private const uint MSG_WORKFLOW_SCOPE = 1896051357u;
        private const uint MSG_WORKFLOW_SCOPE_RETURN = 1896051358u;
        private const uint MSG_WORKFLOW_INITIALIZE_EVENTS = 1879052325u;
        private const uint MSG_WORKFLOW_INITIALIZE_EVENTS_RETURN = 1879052325u;
        private const uint MSG_WORKFLOW_INITIALIZE_EVENTS_NO_DEFAULT = 1879052309u;
        private const uint MSG_WORKFLOW_INITIALIZE_EVENTS_ERROR = 1879052312u;
        private const uint MSG_WORKFLOW_INITIALIZE_EVENTS_DENIED_ACCESS = 1879052308u;

        /// <summary>
        /// Each field holds the position of one extra request in the initialize batch, taken from
        /// pRequests.Count just before the Add. handleInitializeReturn uses them to pick the
        /// matching reply out of the returned array, so they only hold meaningful values after
        /// internalSetupInitializeRequests has run.
        /// </summary>
        private int _workflowRequestFieldBase;
        private int _workflowRequestIsVacation;
        private int _workflowRequestMultiCol;
        private int _workflowRequestViewFD;
        private int _workflowRequestChildForms;

        /// <summary>
        /// Chains to the main constructor with a fixed server class name, so callers only pass the
        /// context, the grid and the three ids.
        /// </summary>
        public WorkflowInspectorRemote(IRPCClientService pClient, string pContext, IWorkflowGridService pOwnerGrid,
            int pWorkflowEntryId, int pWorkflowFormId, int pWorkflowParentId)
            : this(pClient, "WorkFlowInspectorWithoutCheckAccessProvider", pContext, pOwnerGrid, pWorkflowEntryId, pWorkflowFormId, pWorkflowParentId){ }

        /// <summary>
        /// Filled while parsing the field permission reply: each time an integer-typed record is
        /// reached, the list is cleared and refilled with every field of that record.
        /// </summary>
        public List<int> disabledForms { get; } = new List<int>();

        /// <summary>
        /// Keyed by workflowEntryId and filled only by successful transaction replies when there is
        /// no owner grid. Nothing in this class removes entries.
        /// </summary>
        private Dictionary<int, RPCBuffer> _transactionsCache = new Dictionary<int, RPCBuffer>();

        public WorkflowInspectorRemote(IRPCClientService pClient, string pServerClass, string pContext,
            IWorkflowGridService pOwnerGrid, int pWorkflowEntryId, int pWorkflowFormId, int pWorkflowParentId)
            : base(pClient, pServerClass, pContext)
        {
            // These ids feed the payloads of later requests: the entry id feeds most calls, and
            // the form id feeds only the child forms request.
            ownerGrid = pOwnerGrid;
            workflowEntryId = pWorkflowEntryId;
            workflowFormId = pWorkflowFormId;
            workflowParentId = pWorkflowParentId;
        }

        /// <summary>
        /// Sends the field index, the new value, the step id and the entry id, in that order, under
        /// the step validate code.
        /// </summary>
        public async Task<RPCBuffer> EvaluateConditionedFields(int fieldIdx, string fieldValue, int stepId)
        {
            RPCBuffer buffer = new RPCBuffer();

            buffer.writeIntField(true, fieldIdx);
            buffer.writeStringField(false, fieldValue);
            buffer.writeIntField(false, stepId);
            buffer.writeIntField(false, workflowEntryId);

            // The reply buffer is handed back as received. Its message code is not compared here,
            // so interpreting it is left to the caller.
            var response = await client.transactionExecute(remoteHandle, MSG_WORKFLOW_STEP_VALIDATE, buffer,
                new[] { MSG_WORKFLOW_STEP_VALIDATE });

            return response.buffer;
        }

        /// <summary>
        /// May be null. When it is set, transaction listing and execution go through it instead of
        /// this proxy.
        /// </summary>
        public IWorkflowGridService ownerGrid { get; }

        /// <summary>
        /// Holds the raw child forms reply buffer as returned by the server.
        /// </summary>
        public RPCBuffer childForms { get; private set; }

        /// <summary>
        /// Read from field 5 of the multi-col reply, both at initialization and in showPriorValues.
        /// Field 4 of that reply is not read.
        /// </summary>
        public bool checkConsistencyOnInsert { get; protected set; }

        protected override bool isWorkflowInspector => true;

        protected override void internalSetupInitializeRequests(List<RequestPair> pRequests, List<uint> pExpectedMsgs)
        {
            // The base requests go first, so the indices recorded below are offsets past them. For
            // example, if the base adds 3 requests, field base gets 3, vacation 4, multi-col 5,
            // field permission 6 and child forms 7.
            base.internalSetupInitializeRequests(pRequests, pExpectedMsgs);

            //obter informações dos campos chaves para o correto funcionamento do grid
            //get key fields information to correct grid functioning
            _workflowRequestFieldBase = pRequests.Count;
            // The field base request carries an empty buffer, and its expected reply code equals
            // the request code.
            pRequests.Add(new RequestPair(MSG_WORKFLOW_FIELD_BASE, new RPCBuffer()));
            pExpectedMsgs.Add(MSG_WORKFLOW_FIELD_BASE);

            //Verifica se é solicitação de vaga
            //Check if it is vacation request
            var lBufIsVacation = new RPCBuffer();
            // The entry id is sent even when it is zero or negative, unlike the multi-col request
            // below.
            lBufIsVacation.writeIntField(true, workflowEntryId);

            _workflowRequestIsVacation = pRequests.Count;
            pRequests.Add(new RequestPair(MSG_WORKFLOW_IS_VACATION, lBufIsVacation));
            pExpectedMsgs.Add(MSG_WORKFLOW_IS_VACATION);

            //obter informações adicionais
            //get additional information
            RPCBuffer lBufExtraInfo = new RPCBuffer();
            // Only a positive entry id is written. For entry id 0 the multi-col request goes out
            // with an empty buffer.
            if (workflowEntryId > 0)
                lBufExtraInfo.writeIntField(true, workflowEntryId);

            _workflowRequestMultiCol = pRequests.Count;
            pRequests.Add(new RequestPair(MSG_WORKFLOW_MULTI_COL, lBufExtraInfo));
            pExpectedMsgs.Add(MSG_WORKFLOW_MULTI_COL);

            RPCBuffer lBufferViewFD = new RPCBuffer();
            // The permission request is sent with fixed settings here. GetWorkFlowViewFields lets
            // a caller send its own buffer under the same code.
            lBufferViewFD.writeBoolField(true, false);//hideReadOnly
            lBufferViewFD.writeBoolField(false, true);//canDoUpload
            lBufferViewFD.writeIntField(false, 0);//operation

            _workflowRequestViewFD = pRequests.Count;
            pRequests.Add(new RequestPair(MSG_WORKFLOW_FIELD_PERMISSION, lBufferViewFD));
            // This is one of the pairs whose reply code differs from the request code, so the
            // expected list gets the RETURN constant.
            pExpectedMsgs.Add(MSG_WORKFLOW_FIELD_PERMISSION_RETURN);

            var bufferChildForms = new RPCBuffer();
            // The child forms request is keyed by the form id, not the entry id.
            bufferChildForms.writeIntField(true, workflowFormId);

            _workflowRequestChildForms = pRequests.Count;
            pRequests.Add(new RequestPair(MSG_WORKFLOW_INITIALIZE_CHILD_FORMS, bufferChildForms));
            pExpectedMsgs.Add(MSG_WORKFLOW_INITIALIZE_CHILD_FORMS_RETURN);
        }

        /// <summary>
        /// Runs a single field permission request outside initialization and parses it with the
        /// same handler, so the header flags, button flags and disabledForms are refreshed.
        /// </summary>
        public async Task<(bool, string)> GetWorkFlowViewFields(RPCBuffer buffer)
        {
            RequestPair[] reqs = new RequestPair[] { new RequestPair(MSG_WORKFLOW_FIELD_PERMISSION, buffer) };
            uint[] expecteds = new uint[] { MSG_WORKFLOW_FIELD_PERMISSION_RETURN };

            ExecutionResult result;
            string request;

            // With a valid handle the existing remote object is reused. Otherwise the overload
            // that takes the server class and context is called, and its returned handle is
            // assigned to remoteHandle.
            if (remoteHandle.isValidRemoteHandle())
                (result, reqs, request) = await client.simpleTransactionExecute(remoteHandle, reqs, expecteds).ConfigureAwait(false);
            else
                (result, remoteHandle, reqs, request) = await client.simpleTransactionExecute(serverClass, serverContext, reqs, expecteds).ConfigureAwait(false);

            // The reply is parsed only when the call reports reOK and the handle is valid after
            // the call. In every other case the request text from the transaction is returned as
            // the second element, with false.
            if (result == ExecutionResult.reOK && remoteHandle.isValidRemoteHandle())
            {
                var (ok, msg) = handleWorkflowFieldPermissionReturn(reqs[0]);
                return (ok, msg);
            }

            return (false, request);
        }

        //exibe o valor anterior para a etapa do WF
        //displays the prior field value for the WF workflow step
        public async Task<(bool success, string error)> showPriorValues(int etapaWF)
        {
            // Only a positive step id triggers a call; zero or negative returns (false, "") with
            // no request sent. The step id goes out under the multi-col code, and the reply fills
            // the same five flags as handleWorkflowMultiColReturn.
            if (etapaWF > 0)
            {
                var buffer = new RPCBuffer();
                buffer.writeIntField(true, etapaWF);

                var request = await client.transactionExecute(remoteHandle, MSG_WORKFLOW_MULTI_COL, buffer, new[] { MSG_WORKFLOW_MULTI_COL }).ConfigureAwait(false);

                // Any reply code other than the multi-col code leaves all the flags untouched.
                if (request.message != MSG_WORKFLOW_MULTI_COL)
                {
                    return (false, "Invalid message returned while fetching workflow form information.");
                }

                renderOverriddenValues = request.buffer.fieldAsBool[0];
                canInsert = request.buffer.fieldAsBool[1];
                canUpdate = request.buffer.fieldAsBool[2];
                canDelete = request.buffer.fieldAsBool[3];
                checkConsistencyOnInsert = request.buffer.fieldAsBool[5];
                return (true, "");

            }

            return (false, "");
        }

        protected override (bool, string) handleInitializeReturn(RequestPair[] pRequestPairs)
        {
            // The base result is checked first. A base failure returns before any workflow reply
            // is parsed.
            var (ok, error) = base.handleInitializeReturn(pRequestPairs);

            if (!ok)
            {
                return (ok, error);
            }

            // Replies are parsed in the same order the requests were added, using the saved
            // positions. The first failing handler returns at once, so the properties set by later
            // handlers keep their previous values.
            var fieldBase = handleWorkflowFieldBaseReturn(pRequestPairs[_workflowRequestFieldBase]);
            ok = fieldBase.success;
            error = fieldBase.error;
            if (!ok)
            {
                return (ok, error);
            }

            var isVacation = handleWorkflowIsVacationReturn(pRequestPairs[_workflowRequestIsVacation]);
            ok = isVacation.success;
            error = isVacation.error;
            if (!ok)
            {
                return (ok, error);
            }

            var multiCol = handleWorkflowMultiColReturn(pRequestPairs[_workflowRequestMultiCol]);
            ok = multiCol.success;
            error = multiCol.error;
            if (!ok)
            {
                return (ok, error);
            }

            var viewFD = handleWorkflowFieldPermissionReturn(pRequestPairs[_workflowRequestViewFD]);
            ok = viewFD.success;
            error = viewFD.error;
            if (!ok)
            {
                return (ok, error);
            }

            // The child forms outcome is returned directly, since it is the last step.
            var childForms = handleWorkflowChildFormsReturn(pRequestPairs[_workflowRequestChildForms]);
            ok = childForms.success;
            error = childForms.error;
            return (ok, error);
        }

        public string scopeClassName { get; set; }

        private string messageWhenEmpty { get; set; }
        /// <summary>
        /// Taken from field 0 of the field base reply. GetScope jumps headersData to this index
        /// when the scope reply has no name.
        /// </summary>
        public int BaseFieldIndex { get; private set; }
        private bool autoHelp { get; set; }
        private int summaryReportId { get; set; }
        private int referenceFieldId { get; set; }

        /// <summary>
        /// The vacation flag and the five indices come from fields 0 to 5 of the vacation reply.
        /// </summary>
        private bool isVacation { get; set; }
        private int vacationCONIndex { get; set; }
        private int vacationCPDIndex { get; set; }
        private int vacationCPIIndex { get; set; }
        private int vacationDTDIndex { get; set; }
        private int vacationQTDIndex { get; set; }

        /// <summary>
        /// Stored as an integer, read from the record keyed FDesativarRascunho in the field
        /// permission reply.
        /// </summary>
        private int disableDraft { get; set; }

        /// <summary>
        /// This flag and the attachment and button properties below are set only by the keyed
        /// records at the tail of the field permission reply. A key that is absent leaves its
        /// property unchanged.
        /// </summary>
        private bool exibirBtDivergencia { get; set; }
        private string stageRequiredAttachmentTypeDescription { get; set; }
        private string stageRequiredAttachmentType { get; set; }


        private bool showVerifyNewWageButton { get; set; }
        private bool showVerifyTableLineColumnButton { get; set; }
        private bool showPredefinedContentButton { get; set; }
        private bool stageAllowsAttachmentUpload { get; set; }
        private bool stageAllowsAttachment { get; set; }

        private bool attachmentRequired { get; set; }
        private bool attachmentAllowed { get; set; }

        private bool hideFlexConsistencyButton { get; set; }

        /// <summary>
        /// Both come from a final record of exactly two booleans in the field permission reply.
        /// </summary>
        private bool enableAllButtons { get; set; }
        private bool enableReserveButtons { get; set; }

        private (bool success, string error) handleWorkflowFieldBaseReturn(RequestPair pRequest)
        {
            if (pRequest.message != MSG_WORKFLOW_FIELD_BASE_RETURN)
            {
                return (false, "Invalid message returned while fetching workflow form information.");
            }

            // Only fields 0, 4, 7, 8 and 9 of the first record are read; the other positions are
            // ignored.
            BaseFieldIndex = pRequest.buffer.fieldAsInt[0];
            messageWhenEmpty = pRequest.buffer.fieldAsString[4];
            autoHelp = pRequest.buffer.fieldAsBool[7];
            summaryReportId = pRequest.buffer.fieldAsInt[8];

            referenceFieldId = pRequest.buffer.fieldAsInt[9];

            return (true, "");
        }

        private (bool success, string error) handleWorkflowIsVacationReturn(RequestPair pRequest)
        {
            if (pRequest.message != MSG_WORKFLOW_IS_VACATION_RETURN)
            {
                return (false, "Invalid message returned while fetching workflow form information.");
            }

            // All six values come from one record, a boolean at position 0 followed by five
            // integers.
            isVacation = pRequest.buffer.fieldAsBool[0];
            vacationCONIndex = pRequest.buffer.fieldAsInt[1];
            vacationCPDIndex = pRequest.buffer.fieldAsInt[2];
            vacationCPIIndex = pRequest.buffer.fieldAsInt[3];
            vacationDTDIndex = pRequest.buffer.fieldAsInt[4];
            vacationQTDIndex = pRequest.buffer.fieldAsInt[5];

            return (true, "");
        }

        private (bool success, string error) handleWorkflowMultiColReturn(RequestPair pRequest)
        {
            if (pRequest.message != MSG_WORKFLOW_MULTI_COL_RETURN)
            {
                return (false, "Invalid message returned while fetching workflow form information.");
            }

            // Positions 0 to 3 and 5 are read; position 4 is skipped.
            renderOverriddenValues = pRequest.buffer.fieldAsBool[0];
            canInsert = pRequest.buffer.fieldAsBool[1];
            canUpdate = pRequest.buffer.fieldAsBool[2];
            canDelete = pRequest.buffer.fieldAsBool[3];
            checkConsistencyOnInsert = pRequest.buffer.fieldAsBool[5];

            return (true, "");
        }

        private (bool success, string error) handleWorkflowChildFormsReturn(RequestPair pRequest)
        {
            if (pRequest.message != MSG_WORKFLOW_INITIALIZE_CHILD_FORMS_RETURN)
            {
                return (false, "Invalid message returned while fetching child forms.");
            }

            // If there is no child form, buffer should be null
            childForms = pRequest.buffer;

            return (true, "");
        }

        /// <summary>
        /// Parses the reply in two passes. The first pass peels key/value setting records off the
        /// end of the buffer. The second pass walks the remaining records alongside headersData,
        /// one record per header.
        /// </summary>
        private (bool success, string error) handleWorkflowFieldPermissionReturn(RequestPair pRequest)
        {
            if (pRequest.message != MSG_WORKFLOW_FIELD_PERMISSION_RETURN)
            {
                return (false, "Invalid message returned while fetching workflow fields information.");
            }

            var buffer = pRequest.buffer;
            // Starting from the last record, a record with exactly two fields whose second field
            // is a string is a setting: the key is in field 1 and the value in field 0. The first
            // record that breaks this shape ends the pass, so settings are only recognized at the
            // tail.
            buffer.last();
            // For example, with records [h0, h1, (true, "FPermiteAnexos"), ("X",
            // "TipoAnexoObrigEtapa")], stageRequiredAttachmentType becomes "X" and
            // attachmentAllowed becomes true, both records are removed, and the pass stops at h1.
            while (buffer.fieldCount.Equals(2) && buffer.fieldType[1].isStrType())
            {
                switch (buffer.fieldAsString[1])
                {
                    case "ExibirBtDivergencia":
                        exibirBtDivergencia = buffer.fieldAsBool[0];
                        break;
                    case "TipoAnexoObrigEtapa":
                        stageRequiredAttachmentType = buffer.fieldAsString[0];
                        break;
                    case "FDesativarRascunho":
                        disableDraft = buffer.fieldAsInt[0];
                        break;
                    case "FAnexosObrigatorio":
                        attachmentRequired = buffer.fieldAsBool[0];
                        break;
                    case "HabVisualApuraLinCol":
                        showVerifyTableLineColumnButton = buffer.fieldAsBool[0];
                        break;
                    case "AOcultaRegraFlexivel":
                        hideFlexConsistencyButton = buffer.fieldAsBool[0];
                        break;
                    case "DesTipoAnexoObrigEtapa":
                        stageRequiredAttachmentTypeDescription = buffer.fieldAsString[0];
                        break;
                    case "HabVisualApuraNovoSal":
                        showVerifyNewWageButton = buffer.fieldAsBool[0];
                        break;
                    case "HabVisualConteudoPreDefinido":
                        showPredefinedContentButton = buffer.fieldAsBool[0];
                        break;
                    case "PermiteUploadAnexoEtapa":
                        stageAllowsAttachmentUpload = buffer.fieldAsBool[0];
                        break;
                    case "PermiteAnexoEtapa":
                        stageAllowsAttachment = buffer.fieldAsBool[0];
                        break;
                    case "FPermiteAnexos":
                        attachmentAllowed = buffer.fieldAsBool[0];
                        break;
                }
                // Every matched record is deleted, including those with keys not handled above, so
                // the second pass never sees them.
                buffer.deleteRecord();
                buffer.last();
            }

            // Both buffers are rewound together, so that record n of the reply lines up with
            // header n.
            buffer.first();
            headersData.first();
            while (!buffer.eof)
            {
                // Only the last remaining record, when it holds exactly two booleans, is read as
                // the enable-all and enable-reserve flags; the walk ends there.
                if (buffer.recNo == (buffer.recordCount - 1) && buffer.fieldCount == 2
                    && buffer.fieldType[0] == RPCFieldType.dtBoolean
                    && buffer.fieldType[1] == RPCFieldType.dtBoolean)
                {
                    enableAllButtons = buffer.fieldAsBool[0];
                    enableReserveButtons = buffer.fieldAsBool[1];
                    break;
                }
                else if (headersData.recNo == buffer.recNo && !headersData.eof)
                {
                    // Field 4 is read both as a boolean, which hides the header, and as an
                    // integer, the conditioning field. A header with a relation is never shown.
                    // Records with 4 or fewer fields, which have no field 4, also hide it and
                    // leave the conditioning field as it was.
                    headersData.fieldAsBool["providerHeaderVisible"] = buffer.fieldAsBool[0] && !headersData.fieldAsBool["providerHeaderHasRelation"]
                        && buffer.fieldCount > 4 && !buffer.fieldAsBool[4];

                    // Field 1 sets the read-only flag and field 2 sets the conditioner flag for
                    // the header in step with this record.
                    headersData.fieldAsBool["providerHeaderReadOnly"] = buffer.fieldAsBool[1];
                    headersData.fieldAsBool["providerHeaderIsConditioner"] = buffer.fieldAsBool[2];
                    if (buffer.fieldCount > 4)
                        headersData.fieldAsInt["providerHeaderConditionedBy"] = buffer.fieldAsInt[4];
                }

                // Both cursors advance together, so a header is updated only while its record
                // number equals the reply's.
                buffer.next();
                headersData.next();

                // This check runs on the record just moved to: an integer first field marks it as
                // the disabled forms list.
                if (buffer.fieldType[0] == RPCFieldType.dtInteger)
                {
                    // The list is replaced rather than appended to, so only the last such record
                    // seen is kept.
                    disabledForms.Clear();

                    foreach (RPCField row in buffer.currentRecord)
                    {
                        disabledForms.Add(row.asInteger);
                    }
                }
            }


            return (true, "");
        }

        /// <summary>
        /// A missing record is raised as an error only for an existing entry, that is, an entry id
        /// above zero.
        /// </summary>
        protected override bool throwRecordNotFoundError => workflowEntryId > 0;

        /// <summary>
        /// The header lookup repositions headersData. The sort name is reset to empty afterwards,
        /// before the base decides whether the record is added.
        /// </summary>
        protected override bool shouldAddCurrentRecord(RPCRecord pReturnedRecord)
        {
            if (pReturnedRecord != null && headersData.intFindKey("providerHeaderFieldId", 49600))
            {
                var lookupWorkflowEntryId = pReturnedRecord[headersData.fieldAsInt["providerHeaderRealIndex"]].asInteger;
            }

            headersData.currentSortName = "";
            return base.shouldAddCurrentRecord(pReturnedRecord);
        }

        public async Task<(bool success, string error, RPCBuffer buffer)> getWorkflowTransactions()
        {
            // With an owner grid the call is always delegated, and the local cache is neither read
            // nor written.
            if (ownerGrid != null)
            {
                return await ownerGrid.getWorkflowTransactions(workflowEntryId);
            }

            // A cached reply for the same entry id is returned without any server call.
            if (_transactionsCache.TryGetValue(workflowEntryId, out var lCachedTransactions))
            {
                return (true, "", lCachedTransactions);
            }

            try
            {
                RequestPair lRequest;

                // The input buffer is disposed once the awaited call completes, and only the reply
                // buffer is kept.
                using (var input = new RPCBuffer())
                {
                    input.writeIntField(true, workflowEntryId);

                    lRequest = await client.transactionExecute(remoteHandle, MSG_WORKFLOW_TRANSACTIONS,
                        input, new[] { MSG_WORKFLOW_TRANSACTIONS_RETURN });
                }

                var ok = lRequest.message == MSG_WORKFLOW_TRANSACTIONS_RETURN;

                // Only replies with the expected code are cached, so a failed fetch is retried on
                // the next call.
                if (ok)
                    _transactionsCache[workflowEntryId] = lRequest.buffer;

                return (ok, ok ? "" : "Invalid message returned while fetching transactions.", ok ? lRequest.buffer : null);
            }
            catch (Exception ex)
            {
                // Exceptions from the transaction are turned into a failure tuple carrying the
                // exception message and a null buffer.
                return (false, ex.Message, null);
            }
        }

        /// <summary>
        /// Fetches the scope name for the entry. On success the second tuple element carries that
        /// name rather than an error text.
        /// </summary>
        public async Task<(bool success, string error, RPCBuffer buffer)> GetScope()
        {
            try
            {
                RequestPair lRequest;

                using (var input = new RPCBuffer())
                {
                    input.writeIntField(true, workflowEntryId);

                    lRequest = await client.transactionExecute(remoteHandle, MSG_WORKFLOW_SCOPE,
                        input, new[] { MSG_WORKFLOW_SCOPE_RETURN });
                }

                var ok = lRequest.message.Equals(MSG_WORKFLOW_SCOPE_RETURN);

                // When the server returns a blank name, the lookup name of the header at
                // BaseFieldIndex is written into the reply. This happens only if headersData can
                // jump to that index.
                if (ok && string.IsNullOrWhiteSpace(lRequest.buffer.fieldAsString[0])
                    && headersData.jumpTo(BaseFieldIndex))
                {
                    lRequest.buffer.fieldAsString[0] = headersData.fieldAsString["providerHeaderLookupName"];
                }

                // scopeClassName takes field 0 of the buffer that came back, after any
                // substitution above.
                scopeClassName = lRequest.buffer.fieldAsString[0];

                return (ok, ok ? lRequest.buffer.fieldAsString[0] : "Invalid message returned while fetching scope name.",
                    ok ? lRequest.buffer : null);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, null);
            }
        }

        public Task<(bool success, string error)> executeWorkflowTransaction(int pTransactionId, string pRemarks, string pSignature)
        {
            // Without an owner grid, a completed failure task is returned and nothing is sent.
            return ownerGrid?.executeWorkflowTransaction(pTransactionId, workflowEntryId, pRemarks, pSignature)
                ?? Task.FromResult((false, "No workflow grid to run the transaction."));
        }

        public async Task<(bool ok, List<FileItem> attachments)> GetCountAttachments()
        {
            // Both flags come from the keyed records of the field permission reply, so they are
            // false until that reply has set them. Otherwise an empty list is returned with
            // success.
            if (attachmentAllowed && stageAllowsAttachment)
            {
                try
                {
                    // The handle, entry id and operation are sent as string parameters. The last
                    // argument is 10 here, against 120 in the other attachment calls.
                    dynamic fileList = await client.transactionExecuteWebAction("WFAttachments",
                        new Dictionary<string, string>() {
                                { "hwd", remoteHandle.ToString() },
                                { "lanctoId", workflowEntryId.ToString() },
                                { "operation","getfiles" },
                                {"canDoUpload", "false" }
                        }, 10);

                    var attachments = new List<FileItem>(fileList["files"].Count);

                    foreach (var file in fileList["files"])
                    {
                        // Each file entry is read by position: 0 name, 1 description, 2 type, 3
                        // key (parsed from text), 5 date, 7 document type. Deletion is allowed
                        // only when the entry id is below 1.
                        var fileItem = new FileItem
                        {
                            name = file[0].Value,
                            desc = file[1].Value,
                            type = (int)file[2].Value,
                            pk = int.Parse(file[3].Value),
                            dateTime = file[5].Value,
                            docType = file[7].Value,
                            canDelete = workflowEntryId < 1
                        };

                        fileItem.canDownload = true;

                        attachments.Add(fileItem);
                    }

                    return (true, attachments);
                }
                catch (Exception ex)
                {
                    // Any failure, including a malformed entry or a failed int.Parse, becomes a
                    // one-item list named "Error:" holding the message and HResult, with ok false.
                    var fileList = new List<FileItem>();

                    fileList.Add(new FileItem()
                    {
                        name = "Error:",
                        desc = ex.Message,
                        type = ex.HResult
                    });

                    return (false, fileList);
                }
            }

            return (true, new List<FileItem>());
        }

        public async Task<bool> DeleteAttachment(FileItem file)
        {
            // Deletes one file through the indexed _0 parameters. There is no catch, so an
            // exception from the call reaches the caller; otherwise the method returns true.
            await client.transactionExecuteWebAction("WFAttachments",
                                                new Dictionary<string, string>()
                                                {
                                                    {"hwd", remoteHandle.ToString() },
                                                    {"delete_0", "true" },
                                                    {"id_0", file.pk.ToString() },
                                                    {"filename_0", file.name },
                                                    {"operation", "post" },
                                                    {"forceSave", "1" },
                                                    {"descompressWF", "false" }
                                                }, 120).ConfigureAwait(false);

            return true;
        }

        public async Task<(bool ok, MemoryStream mem)> DownloadAttachment(FileItem file)
        {
            try
            {
                // Downloading takes two web actions. The first returns a link under "file", and
                // the second fetches the temporary file named in that link.
                dynamic getFileHRef = await client.transactionExecuteWebAction("WFAttachments",
                                                new Dictionary<string, string>()
                                                {
                                                    {"hwd" ,remoteHandle.ToString() },
                                                    {"pk", file.pk.ToString() },
                                                    { "operation", "downloadfile" },
                                                    {"caption" ,file.name }
                                                }, 120).ConfigureAwait(false);

                string queryString = getFileHRef["file"]; //pega a parte do link com os parametros da query string
                // The value kept is the first query parameter with "f=" removed. For example,
                // "x?f=abc&y=1" gives "abc". A link without '?' throws, and the catch below
                // reports it as (false, null).
                queryString = queryString.Split('?')[1].Split('&')[0].Replace("f=", string.Empty);//limpa o link para nao trazer outros parametros

                dynamic fileMemoryStream = await client.transactionExecuteWebAction("GetTmpFile",
                                                new Dictionary<string, string>()
                                                {
                                                    {"f", queryString},
                                                    {"k", "0"},
                                                    {"d", "1"},
                                                    {"ft", "0"},
                                                    {"fn", file.name},
                                                }, 120).ConfigureAwait(false);

                return (true, fileMemoryStream);
            }
            catch (Exception e)
            {
                return (false, null);
            }
        }

        public async Task<(bool success, RPCBuffer buffer)> loadOriginalValues()
        {
            // With no records loaded there is nothing to send, so (true, null) is returned without
            // a call.
            if (recordsData.recordCount.Equals(0))
            {
                return (true, null);
            }

            try
            {
                RequestPair result;

                // Builds one record from the current row of recordsData. Column 0 is replaced by
                // the integer 0, and the loop stops before the last column.
                using (var inBuffer = new RPCBuffer())
                {
                    //monta o buffer com os campos do lançamento de referência    
                    //builds buffer with reference entry fields

                    for (var i = 0; i < recordsData.fieldCount - 1; i++)
                    {
                        //primeira coluna é reservada para o número de itens da linha
                        //first column is reserved to number of itens in row
                        if (i == 0)
                            inBuffer.writeIntField(true, 0);
                        else
                            inBuffer.writeFieldFromBuffer(true, recordsData, i);


                        // When a column's field id matches a header with a non-blank lookup name,
                        // the next column is skipped. A column without field info is looked up as
                        // id 0. For example, with fieldCount 5 and a lookup at column 1, the
                        // columns sent are 0, 1 and 3.
                        if (headersData.intFindKey("providerHeaderFieldId",
                            recordsData.getFieldInfo(i)?.extraInfo?.fieldId ?? 0)
                            && !string.IsNullOrWhiteSpace(headersData.fieldAsString["providerHeaderLookupName"]))
                            i++;
                    }

                    //envia requisição para obter os valores default
                    //send requisition for retrieving default fields values
                    result = await client.transactionExecute(remoteHandle, MSG_WORKFLOW_INITIALIZE_EVENTS, inBuffer,
                        new[] { MSG_WORKFLOW_INITIALIZE_EVENTS_RETURN, MSG_WORKFLOW_INITIALIZE_EVENTS_NO_DEFAULT, 
                            MSG_WORKFLOW_INITIALIZE_EVENTS_ERROR, MSG_WORKFLOW_INITIALIZE_EVENTS_DENIED_ACCESS });
                }

                // Four reply codes are accepted. Only the plain return counts as success; the
                // error reply passes the server's buffer back, and the other outcomes get a buffer
                // holding a fixed text.
                switch (result.message)
                {
                    case MSG_WORKFLOW_INITIALIZE_EVENTS_RETURN:
                        return (true, result.buffer);
                    case MSG_WORKFLOW_INITIALIZE_EVENTS_NO_DEFAULT:
                        {
                            var defaultBuffer = new RPCBuffer();
                            defaultBuffer.writeStringField(true, "No Defaults Available#0781");
                            return (false, defaultBuffer);
                        }
                    case MSG_WORKFLOW_INITIALIZE_EVENTS_ERROR:
                        return (false, result.buffer);
                    case MSG_WORKFLOW_INITIALIZE_EVENTS_DENIED_ACCESS:
                        {
                            var defaultBuffer = new RPCBuffer();
                            defaultBuffer.writeStringField(true, "Access denied");
                            return (false, defaultBuffer);
                        }
                    default:
                        {
                            var defaultBuffer = new RPCBuffer();
                            defaultBuffer.writeStringField(true, "Unknow response message.");
                            return (false, defaultBuffer);
                        }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported the same way as failed replies: a new buffer whose first
                // string field holds the message.
                var defaultBuffer = new RPCBuffer();
                defaultBuffer.writeStringField(true, ex.Message);
                return (false, defaultBuffer);
            }
            finally
            {
                // The providerHeaderFieldId sort used by the lookups above is removed whether the
                // request succeeds, fails or throws.
                headersData.removeSort("providerHeaderFieldId");
            }
        }
    }
}
