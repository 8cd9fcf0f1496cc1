/*
 * Loads the information team members list from the injected onboarding service when the page
 * initializes, and shows it through a view model bound as the page's binding context.
 * Initialization starts the asynchronous load and keeps the full-page activity indicator up. The
 * load shows the service's message on failure, or copies the service's list into the view model on
 * success, and always hides the indicator at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelneRix.RemoteComponents.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor.Helpers;

namespace BeldaLor.Pages.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationTeamMembers : ContentPageBase
    {
        private InformationTeamMembersViewModel _viewModel;
        private IOnBoardingService _onboarding;

        public InformationTeamMembers(string pSeverContext, IOnBoardingService pOnBoardingService) : base(pSeverContext)
        {
            _viewModel = new InformationTeamMembersViewModel();
            _onboarding = pOnBoardingService;
            // The binding context is set before InitializeComponent, so the XAML bindings see the
            // view model from the start.
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {

        }

        protected override bool internalInitialize()
        {

            // Clearing this flag leaves the indicator for initList's finally block to hide once
            // loading ends.
            canHideActivityIndicatorAfterInitialize = false;
            try
            {

                initList();

            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// async void: internalInitialize returns before the load finishes, and exceptions thrown
        /// after the first await are handled here, not by its try/catch.
        /// </summary>
        private async void initList()
        {
            try
            {

                (bool success, string mess) = await _onboarding.getInformationTeamMembersList();
                // On failure, the existing list is left as it is, and the finally block still
                // hides the indicator.
                if (!success)
                {
                    ScreenUtils.showException(mess);
                    return;
                }

                // The list is read from the service only after the awaited call succeeds, and a
                // new collection replaces the old one instead of being merged into it.
                _viewModel.membersList = new ObservableCollection<InformationTeamMember>(_onboarding.informationTeamMembersList);

            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            } 
        }


    }
}
