/*
 * Displays a list of pending elections and opens a detail page for the one the user taps. The
 * constructor binds the view model before the XAML loads. Initialization only shows and then hides
 * the full-page activity indicator. Finalization detaches the list's source and tap handler.
 */
using PelneRix.RemoteComponents.MyPendingElections;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.MyPendingElections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListElectionsVotingView : ContentPageBase
    {
        private readonly ListElectionsVotingViewModel _viewModel;

        public ListElectionsVotingView(string pSeverContext) : base(pSeverContext)
        {
            _viewModel = new ListElectionsVotingViewModel();
            BindingContext = _viewModel;

            InitializeComponent();
        }

        protected override bool internalInitialize()
        {
            // Cleared before the work runs; the finally block below hides the indicator itself.
            this.canHideActivityIndicatorAfterInitialize = false;
            try
            {
                this.showOrHideFullPageActivityIndicator(true);

                return true;
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);

                return false;
            }
            finally
            {
                // Runs on success and on exception, so the indicator never stays visible.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            lstElctionsVoting.ItemsSource = null;
            // Clearing the source and unhooking the handler drops the list's references to this
            // page and its data.
            lstElctionsVoting.ItemTapped -= lstElctionsVoting_ItemTapped;
        }

        void lstElctionsVoting_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            try
            {
                // Only Record rows open a page; taps on other item types are ignored.
                if (pE.ItemType == ItemType.Record)
                {
                    // Items of any other type, or null, fall through silently.
                    if (pE.ItemData is stListElectionsVoting selectedElection)
                    {
                        App.pushPage(new MyPendingElectionView("", selectedElection.objectId, selectedElection.optionTitle));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure creating or pushing the page is shown to the user rather than
                // escaping the event handler.
                ScreenUtils.showException(ex);
            }
        }
    }
}
