/*
 * Loads the elections still open for voting once, when the view model is created, and exposes them
 * as an observable collection for binding. The constructor creates the remote service for a fixed
 * query name and starts the load without awaiting it, so the list fills in after the constructor
 * returns. The busy flag stops a second load from overlapping. A returned item with a negative
 * objectId sets showEmptyElectionsMessage and raises its change notice, and that item is still
 * added to the collection.
 */
using PelneRix;
using PelneRix.RemoteComponents.MyPendingElections;
using BeldaLor.Helpers;
using System.Collections.ObjectModel;

namespace BeldaLor.Pages.MyPendingElections
{
    public class ListElectionsVotingViewModel : BaseViewModel
    {
        private readonly IMyPendingElectionsService _pendingElectionsService;
        public bool showEmptyElectionsMessage { get; set; }

        public ObservableCollection<stListElectionsVoting> collectionListElectionsVoting { get; private set; }

        public ListElectionsVotingViewModel()
        {
            try
            {
                collectionListElectionsVoting = new ObservableCollection<stListElectionsVoting>();
                _pendingElectionsService = new MyPendingElectionsRemote(App.client, "ListaEleicoesPendentesVotacaoMobile", "");

                // This call is not awaited. The constructor continues at the first await inside
                // it, so later exceptions are caught by the method's own handler, not by this try.
                getListElectionsPendingVotingAsync();
            }
            catch (System.Exception ex)
            {
                ScreenUtils.showException(ex);
            }
        }

        async private void getListElectionsPendingVotingAsync()
        {
            // If a load is already running, this call returns without fetching or adding anything.
            if (this.isBusy) { return; }
            this.isBusy = true;

            try
            {
                var (resultQuery, errorMsg) = await _pendingElectionsService.getListElectionsPendingVotingAsync(LocalizationExtension.getDisplayString("StartDateForVoting"), LocalizationExtension.getDisplayString("DeadlineForVoting"));
                if (!resultQuery)
                {
                    ScreenUtils.showException(errorMsg);
                }

                foreach (var item in _pendingElectionsService.ListElectionsVoting)
                {
                    if(item.objectId < 0)
                    {
                        this.showEmptyElectionsMessage = true;
                        this.notifyPropertyChanged(nameof(showEmptyElectionsMessage));
                    }
                    collectionListElectionsVoting.Add(item);
                }
            }
            catch(System.Exception ex)
            {
                ScreenUtils.showException(ex);
            }
            finally
            {
                this.isBusy = false;  
            }
        }
    }
}
