/*
 * Loads the employee's training offers from a DalriNex grid session and sends subscribe and cancel
 * requests on that session. Each load reinitializes the grid and reads all rows in one RPC. It
 * then splits the rows by the subscribed flag into an available list, which is returned, and a
 * registered list, which is kept for getRegisteredTrainings. Two handle fields exist:
 * gridRemoteHandle is set by every initializeGrid and is the one MarkPresenceRemote borrows. The
 * private _gridRemoteHandle, used by subscribe and cancel, is set only during a load.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using PelneRix.RemoteComponents.OnBoarding.MarkPresence;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.OnBoarding.Training
{
    /// <summary>
    /// Training operations run through a DalriNex grid session. Subscribe and cancel use the grid
    /// handle stored by the last load, so a list must be loaded first.
    /// </summary>
    public class TrainingRemote : RemoteBaseComponent, ITrainingService
    {
        private const uint METHOD_SUBSCRIBE_TRAINING = 1896050737u;
        private const uint METHOD_CANCEL_TRAINING = 1896054834u;
        private const uint METHOD_GET_CLASS_TRAINING_EVENTS_ONBOARDING_GRID = 1896079360u;

        //Variáveis auxiliares
        private IDalriNexService _grid;
        private List<Training> _internalList;
        private List<Training> _internalListRegistered;
        private uint _gridRemoteHandle;

        //Properties
        public uint gridRemoteHandle { get; private set; }

        public TrainingRemote(IRPCClientService pClient, string pContext) : base(pClient, "TrainingServerClass", pContext)
        {
            // The grid is created once per instance with maxPage 0. Every load reuses it until
            // killProcess terminates it.
            _grid = new DalriNexRemote(this.client, "AutoInscricaoEventosOnBoardingGrid", this.serverContext) { maxPage = 0 };
        }

        public override Task<(bool, string)> initialize() => initializeGrid();

        /// <summary>
        /// Remote method used to initialize the grid.
        /// </summary>
        public async Task<(bool, string)> initializeGrid()
        {
            var result = await _grid.initialize(true).ConfigureAwait(true);
            // A repeat initialization of the grid reports this exact text. Treating it as success
            // lets each later load reuse the open session, while the text stays in Item2.
            if (result.Item2 == "Already initialized.")
                result.Item1 = true;

            // Copied whatever the outcome, so the handle alone does not show that initialization
            // succeeded.
            this.gridRemoteHandle = this._grid.remoteHandle;
            return (result);
        }

        /// <summary>
        /// Fetch available trainings
        /// </summary>        
        /// <returns></returns>
        public async Task<List<Training>> getAvailableTrainings()
        {
            await fillTrainingLists();

            return _internalList;
        }

        /// <summary>
        /// Null before the first load. Each load builds new lists, so a list obtained earlier keeps
        /// its old rows.
        /// </summary>
        public List<Training> getRegisteredTrainings()
        {
            return _internalListRegistered;
        }

        /// <summary>
        /// Fill available and registered training lists
        /// </summary>
        /// <returns></returns>
        private async Task fillTrainingLists()
        {
            await internalGetAvailableTrainings();
        }

        /// <summary>
        /// Ends the grid session. The grid object and both handle fields are kept as they are.
        /// </summary>
        public void killProcess()
        {
            this._grid.terminate();
        }

        /// <summary>
        /// Subscribe to a training class
        /// </summary>
        /// <param name="pTraining"></param>
        /// <returns></returns>
        public async Task<(bool, string)> subscribe(Training pTraining)
        {
            try
            {
                RPCBuffer buffer = new RPCBuffer();
                // Sent on the handle from the last load, which is 0 before any load. Only the
                // training id and the justification are written; the justification is null unless
                // it was set.
                buffer.writeIntField(false, pTraining.idTraining);
                buffer.writeStringField(false, pTraining.justification);
                uint[] rpcCmds = { METHOD_SUBSCRIBE_TRAINING };
                await client.transactionExecute(this._gridRemoteHandle, METHOD_SUBSCRIBE_TRAINING, buffer, rpcCmds);
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }

            return (true, "OK");
        }

        /// <summary>
        /// Cancel to a training class
        /// </summary>
        /// <param name="pTraining"></param>
        /// <returns></returns>
        public async Task<(bool, string)> cancelParticipation(Training pTraining)
        {
            try
            {
                RPCBuffer buffer = new RPCBuffer();
                // The flag says which id follows. Example: idClassTraining 12 sends true then 12,
                // while idClassTraining 0 with idTraining 7 sends false then 7.
                buffer.writeBoolField(false, (pTraining.idClassTraining > 0));
                buffer.writeIntField(false, (pTraining.idClassTraining > 0) ? pTraining.idClassTraining : pTraining.idTraining);              
                uint[] rpcCmds = { METHOD_CANCEL_TRAINING };

                await client.transactionExecute(this._gridRemoteHandle, METHOD_CANCEL_TRAINING, buffer, rpcCmds);
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }

            return (true, "OK");
        }


        #region internal operations (with server)
        private async Task<List<Training>> internalGetAvailableTrainings()
        {
            // Both lists are replaced before any server call. After a failed load they are empty
            // rather than null, and the previous rows are gone.
            _internalList = new List<Training>();
            _internalListRegistered = new List<Training>();

            try
            {
                var gridResult = await initializeGrid();
                var isInitialized = gridResult.Item1;
                var message = gridResult.Item2;

                if (!isInitialized)
                    throw new Exception(message);

                RPCBuffer buffer = new RPCBuffer();

                // A non-positive grid handle is sent as 0 instead of being cast.
                _gridRemoteHandle = (_grid.remoteHandle > 0) ? (uint)_grid.remoteHandle : 0;

                uint[] rpcCmds = { METHOD_GET_CLASS_TRAINING_EVENTS_ONBOARDING_GRID };
                RequestPair request = await client.transactionExecute(_gridRemoteHandle, METHOD_GET_CLASS_TRAINING_EVENTS_ONBOARDING_GRID, buffer, rpcCmds);
                
                bool isSubscribed = false;

                request.buffer.first();
                while (!request.buffer.eof)
                {
                    // Field 9 is read first because it decides which list the row joins.
                    isSubscribed = request.buffer.fieldAsBool[9];

                    // Each row has thirteen fields in fixed positions 0 to 12. Field 10 is the
                    // class id, and fields 11 and 12 are the status id and its text.
                    Training training = new Training()
                    {
                        idTraining = request.buffer.fieldAsInt[0],
                        trainingName = request.buffer.fieldAsString[1],
                        isIdeal = request.buffer.fieldAsBool[2],
                        isDesired = request.buffer.fieldAsBool[3],
                        trainingDescription = request.buffer.fieldAsString[4],
                        startDateTraining = request.buffer.fieldAsDateTime[5],
                        endDateTraining = request.buffer.fieldAsDateTime[6],
                        dssLocal = request.buffer.fieldAsString[7],
                        duration = request.buffer.fieldAsString[8],
                        isSubscribed = isSubscribed,
                        idClassTraining = request.buffer.fieldAsInt[10],
                        idStatus = request.buffer.fieldAsInt[11],
                        descStatus = request.buffer.fieldAsString[12]
                    };

                    if (!isSubscribed)
                        _internalList.Add(training);
                    else
                        _internalListRegistered.Add(training);

                    request.buffer.next();
                }
            }
            catch(Exception ex)
            {
                // Failures reach the caller of getAvailableTrainings as exceptions. Subscribe and
                // cancel, by contrast, return (false, message).
                throw ex;
            }

            // fillTrainingLists ignores this return value; getAvailableTrainings reads the field
            // instead.
            return _internalList;
        }
        #endregion

    }
}
