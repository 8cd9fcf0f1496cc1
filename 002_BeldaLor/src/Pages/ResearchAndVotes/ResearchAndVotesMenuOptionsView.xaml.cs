/*
 * Code-behind for a menu page built on ContentPageBase with the caller's server context. Tapping
 * the votes option hands a new ListElectionsVotingView to App.pushPage.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BeldaLor.Pages.MyPendingElections;

namespace BeldaLor.Pages.ResearchAndVotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResearchAndVotesMenuOptionsView : ContentPageBase
    {
        public ResearchAndVotesMenuOptionsView(string pServerContext) : base(pServerContext)
        {
            // Loads the compiled XAML layout for this page.
            InitializeComponent();
        }

        /// <summary>
        /// Returns true without doing any setup work.
        /// </summary>
        protected override bool internalInitialize()
        {
            return true;
        }

        /// <summary>
        /// Adds no tasks to pEndTasks.
        /// </summary>
        protected override void internalFinalize(System.Collections.Generic.List<Task> pEndTasks)
        {
        }

        private void ResearchOption_Tapped(object sender, EventArgs e)
        {

        }

        private void VotesOption_Tapped(object sender, EventArgs e)
        {
            // A new list page is created on every tap.
            App.pushPage(new ListElectionsVotingView(""));
        }
    }
}
