/*
 * Shows the candidate list from a view model shared with the opening page and lets the user
 * confirm the vote. When the page initializes, the list is bound to that view model's
 * MyPendingElectionsList, and it is unbound when the page is finalized. Confirming runs the view
 * model's vote command. A true result leads to a success alert and then a return to the root page.
 */
using System;
using System.Threading.Tasks;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MyPendingElections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectedCandidateView : ContentPageBase
    {
        /// <summary>
        /// Shared with the page that opened this one; this page reads its MyPendingElectionsList
        /// and confirms the vote through it, so the list shown is whatever that view model holds.
        /// </summary>
        private readonly MyPendingElectionsViewModel _viewModel;

        public string legendTitleElectionSelectedCandidate { get; private set; }


        /// <summary>
        /// Chains with a null view model, so the legend title stays null.
        /// </summary>
        public SelectedCandidateView() : this(null) { }

        public SelectedCandidateView(MyPendingElectionsViewModel pViewModel) : base("")
        {
            _viewModel = pViewModel;
            
            InitializeComponent();

            // Runs after InitializeComponent because lstSelectedCandidate exists only once the
            // XAML is loaded.
            lstSelectedCandidate.BindingContext = _viewModel;

            legendTitleElectionSelectedCandidate = pViewModel?.LegendTitleElections;
        }

        protected override bool internalInitialize()
        {
            canHideActivityIndicatorAfterInitialize = false;

            try
            {
                showOrHideFullPageActivityIndicator(true);

                this.lstSelectedCandidate.ItemsSource = _viewModel.MyPendingElectionsList;

                return true;
            }
            catch (Exception ex)
            {
                // Returning false reports a failed initialization to the base page.
                ex.showException();
                return false;
            }
            finally
            {
                // The finally block hides the full-page indicator on both the success and failure
                // paths.
                showOrHideFullPageActivityIndicator(false);
            }
        }
        protected override void internalFinalize(System.Collections.Generic.List<Task> pEndTasks)
        {
            // Clearing ItemsSource detaches the list from the shared view model's collection when
            // the page is finalized.
            this.lstSelectedCandidate.ItemsSource = null;
        }

        /// <summary>
        /// Because this handler is async void, its exceptions are caught here instead of escaping
        /// to the UI thread.
        /// </summary>
        private async void btnConfirmVote_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The success alert waits for the vote, and shows only if the server took it.
                if (await _viewModel.ExecuteConfirmVoteCommand())
                    OnActionSheeetConfirmVote(this, null);
            }
            catch (Exception ex)
            {
                ex.showException();
            }


        }

        private async void OnActionSheeetConfirmVote(object sender, EventArgs e)
        {

            try
            {

                await DisplayAlert("ComputedVote".getDisplayString(), "ConfirmVoteSendSuccess".getDisplayString(), "Complete".getDisplayString());
                // Runs only after the user dismisses the awaited alert, and it leaves the
                // navigation stack at its root page.
                await App.getNavigationPage().PopToRootAsync();

            }
            catch (Exception ex)
            {
                ex.showException();
            }
        }


    }
}
