/*
 * Opens a remote session with the server class "QueryDashboardProvider" and loads the dashboard
 * list from its configuration reply. initialize sends an initialize request and a configuration
 * request in one transaction and stores the returned handle. On success it turns each record of
 * the second reply into a Models.Dashboard appended to dashboards, which the constructor creates
 * empty and nothing shown here clears.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.Dashboard
{
    public class DashboardRemote : RemoteBaseComponent, IDashboardService
    {
        //-------------------------------------------------------
        public DashboardRemote(IRPCClientService pClient, string pContext) :
            base(pClient, "QueryDashboardProvider", pContext)
        {
            // Created empty here so dashboards is never null before initialize, and it stays empty
            // if initialize fails before parsing.
            dashboards = new List<Models.Dashboard>();
        }
        //-------------------------------------------------------
        public List<Models.Dashboard> dashboards { get; private set; }
        //-------------------------------------------------------
        public async override Task<(bool, string)> initialize()
        {
            if (initialized)
                return (false, "Already initialized.");

            try
            {
                RPCBuffer lBufInitialize = new RPCBuffer();

                RPCBuffer lBufConfiguration = new RPCBuffer();

                uint[] lMessageTipes = { (uint)MessageType.initialize, (uint)MessageType.configuration };
                RequestPair[] lRequests = {
                    new RequestPair(lMessageTipes[0], lBufInitialize),
                    new RequestPair(lMessageTipes[1], lBufConfiguration) };

                //RPC Connection

                var (lResult, lHandle, lResponses, lErrorMessage) = await client.simpleTransactionExecute(serverClass, serverContext, lRequests, lMessageTipes).ConfigureAwait(true);
                // The handle is kept before the result check, so even a failed transaction
                // replaces remoteHandle.
                remoteHandle = lHandle;
                if (lResult != ExecutionResult.reOK)
                {
                    return (false, lErrorMessage);
                }
                // Index 1 is the configuration reply, matching the order of lRequests; the
                // initialize reply is not read.
                fillDashboardList(lResponses[1].buffer);
                initialized = true;

                return (true, "");
            }
            catch (Exception lException)
            {
                // Any exception, including one raised while building dashboards from records,
                // becomes a failure message and leaves initialized false.
                return (false, lException.Message);
            }
        }
        //-------------------------------------------------------
        private void fillDashboardList(RPCBuffer pBuffer)
        {
            foreach (RPCRecord lRec in pBuffer)
            {
                dashboards.Add(new Models.Dashboard(lRec));
            }
        }
        //-------------------------------------------------------
    }
}
