/*
 * Talks to a server report component. initialize opens a handle and, in the same transaction,
 * fetches the report's parameters into paramsData; execute later sends those parameters back to
 * run the report. ReportModel is a plain holder for an id, a name and fixed parameters.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.Report
{
    public class ReportModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public Dictionary<string, string> fixedParameters { get; set; }
    }


    public class ReportRemote : RemoteBaseComponent, IReportService
    {
        public int reportId { get; private set; }
        public RemoteParamStorage paramsData { get; } = new RemoteParamStorage();


        public ReportRemote(IRPCClientService pClient, string pClassname, string pContext, int pReportId) : base(pClient, pClassname, pContext) {
            reportId = pReportId;
        }

        /// <summary>
        /// Builds the parameter request: reportId as the key field, then the client's employeeId, a
        /// zero and an empty string, sent as message 1896022020.
        /// </summary>
        RequestPair setupGetParamsRequest()
        {
            RPCBuffer buffer = new RPCBuffer();
            buffer.writeIntField(true, reportId);
            buffer.writeIntField(false, client.employeeId);
            buffer.writeIntField(false, 0);
            buffer.writeStringField(true, "");
            return new RequestPair(1896022020u, buffer);
        }

        private void fillParametersBuffer(RPCBuffer pParamBuffer)
        {
            // Clearing first makes a reload replace the parameters instead of adding to them.
            paramsData.clear();
            foreach (var item in pParamBuffer)
            {
                paramsData.appendFromBuffer(item);
            }
        }


        public override async Task<(bool, string)> initialize()
        {
            if (initialized) return (false, "Already initialized");
            try
            {
                var buffer = new RPCBuffer();
                buffer.writeIntField(true, 0);
                buffer.writeBoolField(false, false);

                var requests = new RequestPair[] {
                    new RequestPair(1895858188u, buffer),
                    setupGetParamsRequest()
                };
                var responses = new uint[] { 1895858188u, 1896022020u };
                var result = await client.simpleTransactionExecute(serverClass, serverContext, requests, responses);
                var (executionResult, pRef, responsePairs, execError) = result;
                // The handle is stored even when the call reports a failure.
                remoteHandle = pRef;
                if (executionResult == ExecutionResult.reOK)
                {
                    // Response pairs follow the request order, so index 1 is the parameter reply
                    // to setupGetParamsRequest.
                    fillParametersBuffer(responsePairs[1].buffer);
                    initialized = true;
                    return (true, "");
                }

                return (false, execError);
            }
            catch (Exception err)
            {
                return (false, err.Message);
            }
        }

        /// <summary>
        /// Writes the current paramsData, including any values changed since initialize, and sends
        /// it over remoteHandle, so initialize must have succeeded first.
        /// </summary>
        public async Task execute()
        {
            var buffer = new RPCBuffer();
            paramsData.saveToBuffer(buffer);
            await client.asyncTransactionExecute(remoteHandle, 1895841811u, buffer);
        }

    }
}
