/*
 * Holds the candidate a user has chosen in a pending election and sends a vote confirmation or
 * undo to the remote service. AddsCandidateSelectedList builds a model from the columns of a
 * selected record and keeps at most one candidate in MyPendingElectionsList; choosing the same
 * employee again removes it instead. The list count decides whether VoteCommand can execute,
 * through the _btnVoteIsEnabled setter that raises ChangeCanExecute. Confirm sends the last built
 * Candidate plus GridCandidateHandle, and undo sends only the handle. Both share the isBusy guard
 * and return false while it is set.
 */
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents.MyPendingElections;
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using PelneRix;

namespace BeldaLor.Pages.MyPendingElections
{
    public class MyPendingElectionsViewModel : BaseViewModel
    {
        /// <summary>
        /// This public field is set from outside and passed unchanged to both setConfirmVoteAsync
        /// and setUndoVoteAsync.
        /// </summary>
        public uint GridCandidateHandle;
        public string LegendTitleElections { get; private set; }
        public Command ConfirmVoteCommand { get; private set; }
        public Command UndoVoteCommand { get; private set; }

        private bool _btnvoteisenabled;
        public ICommand VoteCommand { get; private set; }
        private readonly IMyPendingElectionsService _pendingElectionsService;

        /// <summary>
        /// Setting this casts VoteCommand and re-evaluates its CanExecute, so VoteCommand must
        /// already exist. The constructor writes the backing field directly, before VoteCommand is
        /// created at its end.
        /// </summary>
        private bool _btnVoteIsEnabled
        {
            get => _btnvoteisenabled;
            set
            {
                _btnvoteisenabled = value;
                ((Command)VoteCommand).ChangeCanExecute();
            }
        }

        private MyPendingElectionsModel Candidate { get; set; }

        public ObservableCollection<MyPendingElectionsModel> MyPendingElectionsList { get; private set; }
        public MyPendingElectionsViewModel(string pElection)
        {
            _pendingElectionsService = new MyPendingElectionsRemote(App.client, "MinhasEleicoesPendentesMobileGrid", "");

            MyPendingElectionsList = new ObservableCollection<MyPendingElectionsModel>();
            
            ConfirmVoteCommand = new Command(async () => await ExecuteConfirmVoteCommand());
            UndoVoteCommand = new Command(async () => await ExecuteUndoVoteCommand());
            
            _btnvoteisenabled = false;
            LegendTitleElections = $"{LocalizationExtension.getDisplayString("TitleElections")} {pElection} {DateTime.Now.Year.ToString()}";
            // CanExecute reads _btnVoteIsEnabled, so the command starts disabled until a candidate
            // is added.
            VoteCommand = new Command(async () => await Task.Delay(1), () => _btnVoteIsEnabled);
        }

        /// <summary>
        /// True only when the server took the vote; a refusal is shown here.
        /// </summary>
        internal async Task<bool> ExecuteConfirmVoteCommand()
        {
            if (isBusy) { return false; }
            isBusy = true;

            try
            {
                var (resultQuery, errorMsg) = await _pendingElectionsService.setConfirmVoteAsync(Candidate, GridCandidateHandle);
                if (!resultQuery)
                {
                    ScreenUtils.showException(errorMsg);
                }
                return resultQuery;
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }
            finally
            {
                isBusy = false;
            }
        }

        /// <summary>
        /// True only when the server undid the vote; a refusal is shown here.
        /// </summary>
        async internal Task<bool> ExecuteUndoVoteCommand()
        {
            if (isBusy) { return false; }
            isBusy = true;
            try
            {
                var (resultQuery, errorMsg) = await _pendingElectionsService.setUndoVoteAsync(GridCandidateHandle);
                if (!resultQuery)
                {
                    ScreenUtils.showException(errorMsg);
                }
                return resultQuery;
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }
            finally
            {
                isBusy = false;
            }
        }

        public void AddsCandidateSelectedList(DictionaryWrapper pCandidate, byte[] pPhoto)
        {
            try
            {
                // When the employee was already listed, the helper has just removed it. Nothing is
                // rebuilt, which leaves the selection cleared.
                if (!CandidateAlreadyExistslist(pCandidate))
                {
                    Candidate = new MyPendingElectionsModel()
                    {
                        employeeId = ((PelneRix.Buffer.RPCRecord)pCandidate.recordOwner)[0].asInteger,
                        employeeName = ((PelneRix.Buffer.RPCRecord)pCandidate.recordOwner)[1].asString,
                        ComplementaryInformation = ((PelneRix.Buffer.RPCRecord)pCandidate.recordOwner)[2].asString,
                        DateRegistration = ((PelneRix.Buffer.RPCRecord)pCandidate.recordOwner)[3].asDateTime,
                        Occupation = ((PelneRix.Buffer.RPCRecord)pCandidate.recordOwner)[4].asString,
                        Responsibility = ((PelneRix.Buffer.RPCRecord)pCandidate.recordOwner)[5].asString,
                        Photo = pPhoto,
                        SelectedCandidate = true
                    };

                    // Clearing first keeps a single selected candidate: with A listed, choosing B
                    // leaves only B.
                    MyPendingElectionsList.Clear();
                    MyPendingElectionsList.Add(Candidate);
                }

                // Example: choose A and the count is 1, so voting is enabled. Choose A again and A
                // is removed, the count is 0, and voting is disabled.
                _btnVoteIsEnabled = MyPendingElectionsList.Count > 0;
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
        }

        private bool CandidateAlreadyExistslist(DictionaryWrapper pCandidate)
        {
            // This matches on the employee id in column 0 of the record. The loop never gets past
            // its first item, because a match is removed and the Remove result is returned at
            // once. With no match, the method returns false.
            foreach (var candidate in MyPendingElectionsList.Where(e => e.employeeId == ((PelneRix.Buffer.RPCRecord)pCandidate.recordOwner)[0].asInteger).ToList())
            {
                return MyPendingElectionsList.Remove(candidate);
            }
            return false;
        }
    }
}
