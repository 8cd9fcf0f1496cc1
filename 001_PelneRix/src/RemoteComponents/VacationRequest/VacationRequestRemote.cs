/*
 * Drives a vacation-request form on the server through a generic data provider opened under the
 * SolicitacaoFeriasProvider class, and adds balance and period queries sent on that provider's
 * remote handle. initialize creates the provider, fills its startup buffer from beforeInitialize,
 * sets the employee parameters and loads the first record. The other methods use the provider it
 * creates, so initialize comes first. Several properties read or write named fields of the
 * provider's record data, falling back to 0 or an empty string when there is no provider or the
 * field is absent.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;
using PelneRix.RemoteComponents.ApProvider;
using PelneRix.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.VacationRequest
{
    public class VacationRequestRemote : IVacationRequestService
    {
        /// <summary>
        /// getBalance accepts a reply under either evGetBalance or evGetBalanceError and branches
        /// on whichever arrives.
        /// </summary>
        private const uint evGetBalance = 1896153435u;
        private const uint evGetBalanceError = 1896153436u;
        private const uint evGetBalanceDaysTotalDays = 1896153501u;
        private const uint evCurrentPeriodInfo = 1896153503u;
        private const uint evGetStatusPeriods = 1896153504u;

        private IApProviderService _provider;
        private readonly int _employeeId;
        public IRPCClientService client { get; private set; }
        public IApProviderService provider => _provider;

        public string periodReferenceDesc { get; private set; } = "";
        public int qtyPeriodsInUse { get; private set; }
        /// <summary>
        /// Backed by the PERIODO_DESCANSO field of the current record; reads give 0 and writes are
        /// dropped while no provider exists.
        /// </summary>
        public int periodRest
        {
            get => _provider?.recordsData.fieldAsInt["PERIODO_DESCANSO"] ?? 0;
            set
            {
                if (_provider != null)
                {
                    _provider.recordsData.fieldAsInt["PERIODO_DESCANSO"] = value;
                }
            }
        }
        /// <summary>
        /// Same pattern as periodRest, for the PERIODOS_SOLICITADOS field.
        /// </summary>
        public int qtyPeriodsAdded
        {
            get => _provider?.recordsData.fieldAsInt["PERIODOS_SOLICITADOS"] ?? 0;
            set
            {
                if (_provider != null)
                {
                    _provider.recordsData.fieldAsInt["PERIODOS_SOLICITADOS"] = value;
                }
            }
        }
        /// <summary>
        /// Stays true unless the current-period reply carries a third field that says otherwise.
        /// </summary>
        public bool useCentralWaitingForApproval { get; private set; } = true;
        public string pendingScheduleStatusDss { get; private set; } = "";
        /// <summary>
        /// Unlike the integer properties, this also checks that UPDATED_STATUS exists in the record
        /// layout; without it, reads return empty and writes are ignored.
        /// </summary>
        public string statusPeriodsToSend
        {
            get => _provider != null
                    && _provider.recordsData.fieldIndexByName("UPDATED_STATUS") != -1
                ? _provider.recordsData.fieldAsString["UPDATED_STATUS"]
                : "";

            set
            {
                if (_provider != null
                    && _provider.recordsData.fieldIndexByName("UPDATED_STATUS") != -1)
                {
                    _provider.recordsData.fieldAsString["UPDATED_STATUS"] = value;
                }
            }
        }

        /// <summary>
        /// Same guarded access as statusPeriodsToSend, for the REMOVED_PKS field.
        /// </summary>
        public string removedPksToSend
        {
            get => _provider != null
                    && _provider.recordsData.fieldIndexByName("REMOVED_PKS") != -1
                ? _provider.recordsData.fieldAsString["REMOVED_PKS"]
                : "";

            set
            {
                if (_provider != null
                    && _provider.recordsData.fieldIndexByName("REMOVED_PKS") != -1)
                {
                    _provider.recordsData.fieldAsString["REMOVED_PKS"] = value;
                }
            }
        }
        public int qtyMaxPeriods { get; private set; }
        public List<StatusPeriod> statusPeriods { get; private set; } = new List<StatusPeriod>();
        /// <summary>
        /// Must be set before initialize, because provider_beforeInitialize writes it into the
        /// provider's startup buffer.
        /// </summary>
        public int workflowFormId { get; set; }

        public List<BalanceItemDetail> balanceDaysInfo { get; private set; } = new List<BalanceItemDetail>();

        public VacationRequestRemote(IRPCClientService pClient, int pEmployeeId)
        {
            client = pClient;
            _employeeId = pEmployeeId;
        }

        public async Task<(bool success, string errorMessage)> initialize()
        {
            (bool success, string errorMessage) = await initializeInspector();
            return (success, errorMessage);
        }

        /// <summary>
        /// Cancels any pending edit, then resends the provider parameters as the client's employee
        /// id plus the chosen rest period. It then reloads the first record so that record fields
        /// reflect the new period, returning early if setting the parameters fails.
        /// </summary>
        public async Task<(bool success, string errorMessage)> setRestPeriod(int pRestPeriodId)
        {
            var requestBuffer = new RPCBuffer();
            requestBuffer.writeIntField(true, client.employeeId);
            requestBuffer.writeIntField(false, pRestPeriodId);
            _provider.cancelEdit();
            var (success, errorMessage) = await _provider.setParams(requestBuffer);
            if (!success)
            {
                return (success, errorMessage);
            }
            (success, errorMessage) = await _provider.getFirstRecord();

            return (success, errorMessage);
        }

        /// <summary>
        /// Terminates the provider only when its handle is valid. The returned result is always
        /// success; an exception from termination propagates instead of being returned.
        /// </summary>
        public async Task<(bool success, string errorMessage)> terminate()
        {
            var requestList = new List<Task>();
            if (_provider.remoteHandle.isValidRemoteHandle())
            {
                requestList.Add(_provider.terminate());
            }

            //Wait all tasks complete.
            if (requestList.Count > 0)
            {
                await Task.WhenAll(requestList);
            }

            return (true, "");
        }

        /// <summary>
        /// Builds one request from the header rows in order, writing the current record's value for
        /// the field each header names. It stops at the first header whose group id is at least
        /// pPeriodsAdded. The flag is true when a header's group id differs from the previous one,
        /// starting from 0. Example: groups 0,0,1,1,2 with pPeriodsAdded 2 write four values with
        /// flags false, false, true, false, then stop.
        /// </summary>
        public async Task<(bool success, string errorMessage, double dias)> getBalance(int pPeriodsAdded)
        {
            var requestBuffer = new RPCBuffer();
            int lastId = 0;
            foreach (var item in _provider.headersData)
            {
                if (item["providerHeaderGroupId"].asInteger >= pPeriodsAdded)
                {
                    break;
                }
                requestBuffer.writeVariantField(
                        lastId != item["providerHeaderGroupId"].asInteger,
                        _provider.recordsData.currentRecord[item["providerHeaderFieldName"].asString].asVariant
                );
                if (lastId != item["providerHeaderGroupId"].asInteger)
                {
                    lastId = item["providerHeaderGroupId"].asInteger;
                }
            }

            try
            {
                uint[] responses = { evGetBalance, evGetBalanceError };
                var requestResult = await client.transactionExecute(_provider.remoteHandle,
                    evGetBalance, requestBuffer,
                    responses);
                // A balance reply carries the day count in float field 0; an error reply carries
                // its message in string field 0 and yields 0 days.
                return requestResult.message == evGetBalance
                    ? (true, "", requestResult.buffer.fieldAsFloat[0])
                    : (false, requestResult.buffer.fieldAsString[0], 0);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, 0);
            }
        }

        /// <summary>
        /// The list is cleared before the request, so after a failure it is empty rather than
        /// holding old rows; each reply row becomes one BalanceItemDetail.
        /// </summary>
        public async Task<(bool success, string errorMessage)> loadBalanceDetailsList()
        {
            balanceDaysInfo.Clear();
            try
            {
                uint[] responses = { evGetBalanceDaysTotalDays };
                var requestResult = await client.transactionExecute(_provider.remoteHandle,
                    evGetBalanceDaysTotalDays, new RPCBuffer(),
                    responses);
                requestResult.buffer.first();
                while (!requestResult.buffer.eof)
                {
                    balanceDaysInfo.Add(new BalanceItemDetail(requestResult.buffer.currentRecord));
                    requestResult.buffer.next();
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        public async Task<(bool success, string errorMessage)> getCurrentPeriodInfo()
        {
            try
            {
                // Both requests go out in one batch; the replies are matched by message id rather
                // than by position, so their order does not matter.
                var requests = new RequestPair[2] {
                    new RequestPair(evGetStatusPeriods, new RPCBuffer()),
                    new RequestPair(evCurrentPeriodInfo, new RPCBuffer())
                };

                uint[] responses = { evGetStatusPeriods, evCurrentPeriodInfo };
                var (result, mpRequests, platformSpecificError) = await client.simpleTransactionExecute(
                    _provider.remoteHandle, requests, responses);
                if (result != ExecutionResult.reOK)
                {
                    return (false, platformSpecificError);
                }

                foreach (var mpRequest in mpRequests)
                {
                    //Current period info
                    if (mpRequest.message == evCurrentPeriodInfo)
                    {
                        qtyPeriodsInUse = mpRequest.buffer.fieldAsInt[0];
                        periodReferenceDesc = mpRequest.buffer.fieldAsString[1];
                        // Handled by field count: without a third field, waiting for approval
                        // defaults to true. Without a fourth field, the pending text comes from
                        // the translated VacationRequestPendingSchedule resource.
                        useCentralWaitingForApproval = mpRequest.buffer.fieldCount > 2 ? mpRequest.buffer.fieldAsBool[2] : true;
                        if (mpRequest.buffer.fieldCount > 3)
                        {
                            pendingScheduleStatusDss = mpRequest.buffer.fieldAsString[3];
                        }
                        else
                        {
                            pendingScheduleStatusDss = Translation.getValueFromResource("VacationRequestPendingSchedule");
                        }

                    }
                    //Status periods
                    else if (mpRequest.message == evGetStatusPeriods)
                    {
                        // Rebuilt from scratch on each reply, with one StatusPeriod per row.
                        statusPeriods.Clear();
                        mpRequest.buffer.first();
                        while (!mpRequest.buffer.eof)
                        {
                            statusPeriods.Add(new StatusPeriod(mpRequest.buffer.currentRecord));
                            mpRequest.buffer.next();
                        }
                    }
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Remaining days from the DIAS_RESTANTES field of the current record, as loaded by
        /// initialize or setRestPeriod.
        /// </summary>
        public double getInitialBalance()
        {
            return _provider.recordsData.fieldAsFloat["DIAS_RESTANTES"];
        }

        /// <summary>
        /// Returns the lookup description of the current rest period rather than its id.
        /// </summary>
        public string getInitialRestPeriod()
        {
            return _provider.getFieldLookupDescription("PERIODO_DESCANSO");
        }

        public void startInsertState()
        {
            // Calls the provider's updateRecord on the current record; sendRequest later posts it
            // through postRecord.
            _provider.updateRecord();
        }

        public RPCBuffer getHeaderInfo()
        {
            return _provider.headersData;
        }

        public RPCRecord getCurrentRecord()
        {
            return _provider.recordsData.currentRecord;
        }

        public Task<(bool success, string errorMessage)> sendRequest()
        {
            return _provider.postRecord();
        }

        private async Task<(bool success, string errorMessage)> initializeInspector()
        {
            // Subscribes to beforeInitialize before calling initialize so that the startup buffer
            // is filled in time. It then sets the parameters to the client's employee id and rest
            // period 0, loads the first record and reads MAX_PERIODOS into qtyMaxPeriods. Failure
            // in initialize or setParams returns early.
            _provider = new ApProviderRemote(client, "SolicitacaoFeriasProvider", "");
            _provider.beforeInitialize += provider_beforeInitialize;
            var (success, errorMessage) = await _provider.initialize();
            if (!success)
            {
                return (success, errorMessage);
            }
            var requestBuffer = new RPCBuffer();
            requestBuffer.writeIntField(true, client.employeeId);
            requestBuffer.writeIntField(false, 0);
            (success, errorMessage) = await _provider.setParams(requestBuffer);
            if (!success)
            {
                return (success, errorMessage);
            }

            (success, errorMessage) = await _provider.getFirstRecord();
            qtyMaxPeriods = _provider.recordsData.fieldAsInt["MAX_PERIODOS"];

            return (success, errorMessage);
        }


        /// <summary>
        /// Writes the workflow form id and the constructor's employee id into the provider's
        /// startup buffer, each with the true flag.
        /// </summary>
        private void provider_beforeInitialize(IRemoteDataComponentService pSender, RPCBuffer pInitBuffer)
        {
            pInitBuffer.writeIntField(true, workflowFormId);
            pInitBuffer.writeIntField(true, _employeeId);
        }
    }
}
