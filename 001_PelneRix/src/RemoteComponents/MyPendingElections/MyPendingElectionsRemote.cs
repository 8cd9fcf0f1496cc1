/*
 * Talks to the server about pending elections for the client's employee. It fetches the elections
 * still open for voting and sends confirm or undo vote requests.
 * getListElectionsPendingVotingAsync is where data actually loads: it runs one transaction, keeps
 * its handle in remoteHandle, and turns each returned row into an stListElectionsVoting in
 * ListElectionsVoting. The vote methods instead replace remoteHandle with a grid handle from the
 * caller before sending.
 */
using System;
using PelneRix.Buffer;
using System.Threading.Tasks;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.Utils;
using System.Collections.ObjectModel;

namespace PelneRix.RemoteComponents.MyPendingElections
{
    public class MyPendingElectionsRemote : RemoteBaseComponent, IMyPendingElectionsService
    {

        public int EmployeeId { get; set; }

        /// <summary>
        /// Null until getListElectionsPendingVotingAsync succeeds, then replaced by a new
        /// collection, not updated in place.
        /// </summary>
        public ObservableCollection<stListElectionsVoting> ListElectionsVoting { get; private set; }

        #region Constructor Methods
        public MyPendingElectionsRemote(IRPCClientService pClient, string pClassName, string pContext) :
            base(pClient, pClassName, pContext)
        {
            EmployeeId = pClient.employeeId;
        }

        /// <summary>
        /// Contacts no server and leaves initialized unchanged. The real load, with its own
        /// once-only guard, happens in getListElectionsPendingVotingAsync.
        /// </summary>
        public override async Task<(bool, string)> initialize()
        {
            if (initialized)
                return (false, "Already initialized.");

            await Task.Delay(1);

            return (true, "");
        }
        #endregion

        /// <summary>
        /// Sends a single integer 0 on the caller's grid handle. The reply is not examined, so
        /// success only means no exception was raised.
        /// </summary>
        public async Task<(bool success, string errorMessage)> setUndoVoteAsync( uint pGridHandle)
        {
            try
            {
                RPCBuffer buffer = new RPCBuffer() { };

                remoteHandle = pGridHandle;                

                buffer.writeIntField(true, 0);

                await client.transactionExecute(remoteHandle, RemoteMessageName.setUndoVote, buffer,
                    new uint[] { RemoteMessageName.setUndoVote }).ConfigureAwait(true);

                return (true, "");
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        /// <summary>
        /// Sends the model's employeeId as the single field on the given grid handle. As with undo,
        /// only an exception yields failure.
        /// </summary>
        public async Task<(bool success, string errorMessage)> setConfirmVoteAsync(MyPendingElectionsModel pMyPendingElections, uint pGridHandle)
        {
            try
            {
                RPCBuffer buffer = new RPCBuffer() { };

                remoteHandle = pGridHandle;

                buffer.writeIntField(true, pMyPendingElections.employeeId);

                await client.transactionExecute(remoteHandle, RemoteMessageName.setConfirmVote, buffer,
                    new uint[] { RemoteMessageName.setConfirmVote }).ConfigureAwait(true);

                return (true, "");
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }

        public async Task<(bool success, string errorMessage)> getListElectionsPendingVotingAsync(string pStartDateForVoting, string pDeadlineForVoting)
        {
            // The guard uses the same flag that success sets, so this loads once per instance.
            // Later calls return (false, "Already initialized.").
            if (initialized)
                return (false, "Already initialized.");

            RPCBuffer buffer = new RPCBuffer();

            buffer.writeIntField(true, EmployeeId);

            RequestPair[] requests = new RequestPair[]
            {
                new RequestPair(RemoteMessageName.execSignal, new RPCBuffer()),
                new RequestPair(RemoteMessageName.getCandidatasVotacao, buffer ),
            };

            uint[] executeMessages = new uint[] { RemoteMessageName.execSignal, RemoteMessageName.getCandidatasVotacao };

            try
            {
                var (result, handle, requests_, resultString) = await client.simpleTransactionExecute(serverClass, serverContext, requests, executeMessages).ConfigureAwait(true);

                remoteHandle = handle;

                if (result == ExecutionResult.reOK)
                {
                    RPCBuffer resultBuffer = requests_[1].buffer;

                    resultBuffer.first();

                    ObservableCollection<stListElectionsVoting> data = new ObservableCollection<stListElectionsVoting>();

                    // Each row maps by position: 0 is the id, 1 the title, 2 the management title,
                    // 3 the start date, and 4 the deadline.
                    foreach (RPCRecord item in resultBuffer)
                    {
                        stListElectionsVoting dataSelected = new stListElectionsVoting();

                        dataSelected.objectId = item[0].asInteger;
                        // A negative id marks a placeholder row. Its title becomes the translated
                        // PendingElectionListEmpty text, and displaysEmptyElectionsMessage is set
                        // true.
                        dataSelected.optionTitle = (item[0].asInteger < 0) ? Translation.getValueFromResource("PendingElectionListEmpty") : item[1].asString;
                        dataSelected.optionTitleElectionManagement = item[2].asString;
                        // The caller's label is joined with a space to the date as formatted by
                        // ToShortDateString in the current culture. For example, a label "From"
                        // gives "From " followed by the short date.
                        dataSelected.votingStartDate = pStartDateForVoting + " " + item[3].asDate.ToShortDateString();
                        dataSelected.expirationDateVoting = pDeadlineForVoting + " " + item[4].asDate.ToShortDateString();
                        dataSelected.displaysEmptyElectionsMessage = (item[0].asInteger < 0) ? true : false;

                        data.Add(dataSelected);
                    }

                    ListElectionsVoting = data;

                    initialized = true;

                    return (true, "");
                }
                else
                    return (false, resultString);
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }

        }

    }
}
