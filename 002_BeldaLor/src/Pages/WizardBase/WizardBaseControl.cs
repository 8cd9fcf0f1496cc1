/*
 * Shows the questionnaire wizard for a page: when the page initializes, it pushes a WizardGrid
 * built from the remote service and the two titles carried in WizardBaseControlParameter, with the
 * grid title upper-cased. Finalizing this page is not supported and throws.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Service;
using BeldaLor.Pages.QuestionsWizard;

namespace BeldaLor.Pages.WizardBase
{
    /// <summary>
    /// Bundles the constructor inputs. Being a struct, it is copied when passed, so changes made to
    /// it afterwards do not reach the control.
    /// </summary>
    public struct WizardBaseControlParameter
    {
        public IWizardQuestionService RemoteParam { get; set; }

        public string GridTitleParam { get; set; }

        public string ScreenTitleParam { get; set; }
    }

    public class WizardBaseControl : ContentPageBase
    {
        private IWizardQuestionService _remote;

        private string _gridTitle;

        private string _screenTitle;

        public WizardBaseControl(string pServerContext, WizardBaseControlParameter parameters) : base(pServerContext)
        {
            _remote = parameters.RemoteParam;
            _gridTitle = parameters.GridTitleParam;
            _screenTitle = parameters.ScreenTitleParam;
        }

        protected override void internalFinalize(System.Collections.Generic.List<System.Threading.Tasks.Task> pEndTasks)
        {
            throw new System.NotSupportedException();
        }

        protected override bool internalInitialize()
        {
            // The page stores only the values it needs to build the grid, so a null grid title
            // makes ToUpper throw here rather than in the constructor.
            App.pushPage(new WizardGrid("", _remote, _gridTitle.ToUpper(), _screenTitle));
            return true;
        }
    }
}
