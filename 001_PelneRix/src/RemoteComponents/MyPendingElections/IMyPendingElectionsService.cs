/*
 * Declares a component that holds elections pending a vote in an observable collection. Its async
 * calls confirm or undo a vote against a grid handle and load the pending list.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.MyPendingElections
{
    public interface IMyPendingElectionsService : IRemoteBaseComponentService
    {
        ObservableCollection<stListElectionsVoting> ListElectionsVoting { get; }
        Task<(bool success, string errorMessage)> setConfirmVoteAsync(MyPendingElectionsModel pMyPendingElections, uint pGridHandle);
        Task<(bool success, string errorMessage)> setUndoVoteAsync(uint pGridHandle);
        /// <summary>
        /// The voting window's start and deadline are passed as strings, not DateTime values.
        /// </summary>
        Task<(bool success, string errorMessage)> getListElectionsPendingVotingAsync(string pStartDateForVoting, string pDeadlineForVoting);
    }
}
