/*
 * A view model that holds the onboarding team members in an observable collection, so a bound view
 * can show the list and follow additions and removals.
 */
using PelneRix.RemoteComponents.OnBoarding;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace BeldaLor.Pages.OnBoarding
{
    public class InformationTeamMembersViewModel : BaseViewModel
    {
        #region properties

        private ObservableCollection<InformationTeamMember> _membersList;
        public ObservableCollection<InformationTeamMember> membersList
        {
            get { return _membersList; }
            // Goes through the base class's setProperty, so replacing the whole collection is
            // reported the way the base class reports property changes.
            set { setProperty(ref _membersList, value); }
        }
        #endregion
    }
}
