/*
 * Marks a trainee present at a training class through a single RPC keyed by the class id. When the
 * caller passes no session handle, it creates a fresh TrainingRemote, initializes that training
 * grid and borrows the grid's handle. The call therefore runs on the training session, not on this
 * component's own server class. Results come back as an (ok, message) pair.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.OnBoarding.Training;
using System;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.OnBoarding.MarkPresence
{
    public class MarkPresenceRemote : RemoteBaseComponent, IMarkPresenceService
    {
        private const uint METHOD_MARK_PRESENCE_BY_QRCODE = 1896153420u;

        IRPCClientService _pClient;
        string _pContext;

        TrainingRemote _trainingRemote;

        public MarkPresenceRemote(IRPCClientService pClient, string pContext) : base(pClient, "MarkPresenceServerClass", pContext)
        {
            _pClient = pClient;
            _pContext = pContext;
        }

        // The server class is never opened: presence is marked on the training grid's session.
        public override Task<(bool, string)> initialize() => Task.FromResult((true, string.Empty));

        private async Task<uint> getHandleForMarkPresence()
        {
            // A new TrainingRemote replaces the stored one on every call. The grid's
            // initialization status is not inspected; only its handle is returned.
            _trainingRemote = new TrainingRemote(_pClient, _pContext);

            await _trainingRemote.initializeGrid();

            return _trainingRemote.gridRemoteHandle;
        }

        /// <summary>
        /// Método utilizado para realizar marcação de presença por qrcode de treinamento
        /// </summary>
        /// <param name="pTraining">pRemoteHandle, pTraining, pByQrCode</param>
        /// <returns></returns>
        public async Task<(bool, string)> doMarkPresence(uint pRemoteHandle, Training.Training pTraining, Boolean pByQrCode = false)
        {
            if (pByQrCode)
            {
                // This lookup sits outside the try, so an exception from initializing the grid
                // reaches the caller instead of becoming a (false, message) result.
                if (pRemoteHandle == 0)
                    pRemoteHandle = await this.getHandleForMarkPresence();

                try
                {
                   
                    RPCBuffer buffer = new RPCBuffer();
                    buffer.writeIntField(false, pTraining.idClassTraining);
                    uint[] rpcCmds = { METHOD_MARK_PRESENCE_BY_QRCODE };

                    var requestPair = await client.transactionExecute(pRemoteHandle, METHOD_MARK_PRESENCE_BY_QRCODE, buffer, rpcCmds);

                    requestPair.buffer.first();
                    // The reply's first record carries a success flag in field 0 and, on failure,
                    // the server's message in field 1.
                    if (!requestPair.buffer.fieldAsBool[0])
                        return (false, requestPair.buffer.fieldAsString[1]);
                }
                catch (Exception e)
                {
                    return (false, e.Message);
                }
            }
            else
            {
                return (false, "Method not implemented");
            }

            return (true, "OK");
        }
    }
}
