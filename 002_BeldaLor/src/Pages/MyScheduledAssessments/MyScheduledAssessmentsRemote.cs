/*
 * Turns the grid's current record into a Questionary by reading its columns by name, and fetches
 * an explanation blob when that column exists to fill the presentation page. The constructor
 * creates the grid remote with the same classname and context as the base, and GetQuestionary then
 * reads whichever record that grid currently holds.
 */
using System;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Pages.WizardBase;
using System.Threading.Tasks;

namespace BeldaLor.Pages.MyScheduledAssessments
{
    /// <summary>
    ///     Scheduled Assessments Remote.
    /// </summary>
    public class MyScheduledAssessmentsRemote : WizardBaseRemote
    {
        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="pClient">client</param>
        /// <param name="pClassname">classname</param>
        /// <param name="pContext">context</param>
        /// <param name="pWizardClass">wizardClass</param>
        public MyScheduledAssessmentsRemote(IRPCClientService pClient, string pClassname, string pContext, string pWizardClass) : base(pClient, pClassname, pContext, pWizardClass)
        {
            // The grid shares the client, classname and context passed to the base constructor,
            // with maxPage set to 0.
            _grid = new DalriNexRemote(client, pClassname, pContext)
            {
                maxPage = 0
            };
        }

        /// <summary>
        /// mount the ApSurveyPageViewModel for request a response of the system
        /// </summary>
        /// <returns></returns>
        public override async Task<Questionary> GetQuestionary()
        {
            // This value stays 0 and is copied into the questionary unchanged.
            int timeForConclusion = 0;
            var msgHeader = "";
            var questionary = new Questionary
            {
                id = _grid.recordsData.fieldAsInt["PAV_CdiConAvaliacao"],
                title = _grid.recordsData.fieldAsString["FAV_D1SFORMULARIOAVAL"],
                statusEvaluation = getStatusEvaluation(_grid.recordsData.fieldAsInt["PAV_CdiStatusConAvaliacao"]),
                limitDate = _grid.recordsData.fieldAsDateTime["PAV_DtdPeriodoAvaliarFim"],
                createAt = _grid.recordsData.fieldAsDateTime["PAV_DtdAbertura"],
                timeForConclusion = timeForConclusion,
                isAnonymousSurvey = false,
                percentualOfConclusion = _grid.recordsData.fieldAsString["Percentual"],
            };
            // The presentation page is filled only when this index is non-negative; otherwise its
            // message and show flag keep their defaults.
            var idxFieldDescription = _grid.recordsData.fieldIndexByName("FAV_D1BEXPLICACAO");
            if (idxFieldDescription >= 0)
            {
                var field = _grid.recordsData.currentRecord[idxFieldDescription];
                // fetchBlob reports its result through a callback, so the TaskCompletionSource
                // turns that callback into an awaitable task; the await below resumes only once
                // the callback has set the result.
                TaskCompletionSource<string> cts = new TaskCompletionSource<string>();
                _grid.fetchBlob(field, null, delegate (RPCField f, object b)
                {
                    cts.SetResult(f.asString);
                });
                msgHeader = await cts.Task;
                
                // Carriage returns are removed, so "a\r\nb" becomes "a\nb".
                msgHeader = msgHeader.Replace("\r", "");
                questionary.apresentationPageMessage = msgHeader;
                // A blob that is empty, or holds only "\r", yields an empty message, so the page
                // is not shown.
                questionary.isShowApresentationPage = !questionary.apresentationPageMessage.Equals("");
            }
            questionary.isShowFinalizationPage = false;
            return questionary;
        }
    }
}
