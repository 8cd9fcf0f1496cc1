/*
 * Loads a work area hierarchy and its allowed objects from the server through RemoteBaseComponent.
 * initialize opens a transaction that requests the child areas and builds a WorkArea from the
 * reply. It then calls getObjects, which sends one request per child over the same handle and
 * fills each child's object list. getObjects relies on state that initialize sets, so it only
 * works after a successful initialize.
 */
using PelneRix.Client;
using PelneRix.Buffer;
using System;
using System.Collections.Generic;
using PelneRix.Utils;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.WorkArea
{
    public class WorkAreaRemote : RemoteBaseComponent, IWorkAreaService
    {
        public WorkArea workArea
        {
            get;
            private set;
        }

        /// <summary>
        /// Sent in the children request, so it must be set before initialize.
        /// </summary>
        public int interfaceWebId { get; set; }
        private string _serverContext = "";

        public WorkAreaRemote(IRPCClientService pClient, string pContext) : base(pClient, "WorkAreaHierarquiaProvider", pContext) 
        { 
            _serverContext = pContext;
        }

        private RequestPair getWorkAreaObjectsRequest(int pIdWorkAreaChild)
        {
            var buffer = new RPCBuffer();
            buffer.writeIntField(true, pIdWorkAreaChild);
            buffer.writeBoolField(false, false); // Inclui objetos de Report
            buffer.writeBoolField(false, true); // Inclui objetos de BackOffice
            return new RequestPair(1896054784u, buffer);
        }

        public async Task<(bool, string)> getObjects(bool pResetObjectsLists = false)
        {
            if (!initialized)
                return (false, Translation.getValueFromResource("RemoteObjectNotInitialized", GetType().Name));

            if (workArea == null || workArea.children.Count == 0)
                return (false, "WorkArea has no child");

            // One request is built per child, in the children's order. The replies are matched
            // back to the children by index, so the two orders must stay the same.
            var requests = new List<RequestPair>();
            foreach(var child in workArea.children)
                requests.Add(getWorkAreaObjectsRequest(child.id));

            try
            {
                var (result, resRequests, message) = await client.simpleTransactionExecute(remoteHandle, requests.ToArray(), getExpectedMessages());
                if (result == ExecutionResult.reOK)
                {
                    for (int i = 0; i < workArea.children.Count; i++)
                        workArea.children[i].addObjectsFromBuffer(resRequests[i].buffer, pResetObjectsLists);

                    return (true, "");
                }
                else
                {
                    return (false, message);
                }
                
            } 
            catch (Exception exc)
            {
                return (false, exc.Message);
            }
        }

        /// <summary>
        /// Used as the expected list both when opening the transaction and for the object requests.
        /// </summary>
        private uint[] getExpectedMessages()
        {
            return new uint[] { 1896050710u, 1896050708u, 1896054784u };
        }

        private RequestPair getWorkAreaChildrenRequest()
        {
            var buffer = new RPCBuffer();
            buffer.writeIntField(true, -1); // 01 - Identificador da encomenda
            buffer.writeIntField(false, 0); // 02 - Id do usuario
            buffer.writeIntField(false, interfaceWebId); // 03 - ID da interface web
            return new RequestPair(1896050707u, buffer);
        }

        public override async Task<(bool, string)> initialize()
        {
            // A second call is refused even when the first one failed after its transaction
            // succeeded, because initialized is set before the area and objects are loaded.
            if (initialized)
                return (false, "Already initialized.");

            try
            {
                var expectedMessages = getExpectedMessages();
                var sendRequests = new RequestPair[] 
                                    {
                                        new RequestPair(1896050710u, new RPCBuffer()),
                                        getWorkAreaChildrenRequest()
                                    };
                RequestPair[] receivedRequests = null;
                var (result, remote, resRequests, message) = await client.simpleTransactionExecute(serverClass, serverContext, sendRequests, expectedMessages);
                // The handle is stored whatever the result.
                remoteHandle = remote;
                receivedRequests = resRequests;
                if (result == ExecutionResult.reOK)
                {
                    // Set before getObjects runs, because getObjects refuses to work until
                    // initialized is true.
                    initialized = true;
                    // A reply of one record or none is reported as no objects found; a larger
                    // reply builds the WorkArea.
                    if(resRequests[1].buffer.recordCount > 1)
                    {
                        workArea = new WorkArea(resRequests[1].buffer);
                        // The area carries the context given to the constructor.
                        workArea.serverContext = _serverContext;
                        var (resultObj, messageObj) = await getObjects();
                        if(!resultObj)
                            return (false, messageObj);
                    } else {
                        return (false, Translation.getValueFromResource("WorkareaNoObjectsFound"));
                    }

                    return (true, "");
                }
                else
                {
                    // On failure, the error text is read from field 0 of the first reply buffer.
                    return (false, receivedRequests[0].buffer.fieldAsString[0]);
                }
            }
            catch (Exception exc)
            {
                return (false, exc.Message);
            }
        }
    }
}
