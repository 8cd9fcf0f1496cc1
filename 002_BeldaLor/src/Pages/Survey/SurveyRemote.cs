/*
 * Builds a Questionary from the current record of a remote grid. It reads typed fields by name and
 * turns a time-of-day field into a count of minutes. It then loads two blob fields, the
 * presentation message and the final message, one after the other. Each blob load uses a callback,
 * and a TaskCompletionSource turns that callback into an awaitable result, so the method can
 * finish in order.
 */
using System;
using System.Threading.Tasks;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using BeldaLor.Pages.WizardBase;
using PelneRix.RemoteComponents.QuestionsWizard.Model;

namespace BeldaLor.Pages.Survey
{
    public class SurveyRemote : WizardBaseRemote
    {
        public SurveyRemote(IRPCClientService pClient, string pClassname, string pContext, string pWizardClass) : base(pClient, pClassname, pContext, pWizardClass)
        {
            // The grid shares the wizard's client, class name and context, so it reads the same
            // remote data source that the wizard base uses.
            this._grid = new DalriNexRemote(base.client, pClassname, pContext) { maxPage = 0 };
        }

        public override async Task<Questionary> GetQuestionary()
        {
            // Only the hour and minute of the field are used and its date part is ignored, so a
            // value of 01:30 gives 1 * 60 + 30 = 90 minutes.
            var durationInMinutes = _grid.recordsData.fieldAsDateTime["ENT_HrdHorasMinutos"].Hour * 60 + _grid.recordsData.fieldAsDateTime["ENT_HrdHorasMinutos"].Minute;

            var questionary = new Questionary
            {
                id = _grid.recordsData.fieldAsInt["PEN_CdiConEntrevista"],
                title = _grid.recordsData.fieldAsString["PCA_D1SPESQUISACLIMA"],
                statusEvaluation = getStatusEvaluation(_grid.recordsData.fieldAsInt["SCA_CdiStatusConAvaliacao"]),
                limitDate = _grid.recordsData.fieldAsDateTime["PCA_DtdPeriodoFim"],
                createAt = _grid.recordsData.fieldAsDateTime["PEN_DtdEntrevista"],
                timeForConclusion = durationInMinutes,
                isAnonymousSurvey = _grid.recordsData.fieldAsBool["ENT_OplPerguntarAnonimato"],
                percentualOfConclusion = _grid.recordsData.fieldAsString["Percentual"],
            };


            #region Apresentation page settings

            // A negative index means the record has no such field; in that case the presentation
            // flags and message keep whatever defaults Questionary gives them.
            var fieldIndex = _grid.recordsData.fieldIndexByName("ENT_D1bExplicacao");
            var msg = "";
            if (fieldIndex >= 0)
            {
                var field = _grid.recordsData.currentRecord[fieldIndex];

                // fetchBlob reports its result through a callback, so the await below does not
                // complete until that callback calls SetResult.
                var tcsMsg = new TaskCompletionSource<String>();

                _grid.fetchBlob(field, null, (f, b) =>
                {
                    tcsMsg.SetResult(f.asString);
                });
                msg = await tcsMsg.Task;

                // Removing carriage returns turns CRLF line breaks into plain LF; a message that
                // ends up empty hides the presentation page.
                msg = msg.Replace("\r", "");
                questionary.apresentationPageMessage = msg;
                questionary.isShowApresentationPage = !questionary.apresentationPageMessage.Equals("");
            }

            #endregion
            #region Finalization page settings
            // The same index variable and message variable are reused here, and this blob is
            // fetched only after the first one has been awaited.
            fieldIndex = _grid.recordsData.fieldIndexByName("ENT_D1bMensagemFinal");
            if (fieldIndex >= 0)
            {
                var field = _grid.recordsData.currentRecord[fieldIndex];

                var tcsMsg = new TaskCompletionSource<String>();

                _grid.fetchBlob(field, null, (f, b) =>
                {
                    tcsMsg.SetResult(f.asString);
                });
                msg = await tcsMsg.Task;

                msg = msg.Replace("\r", "");
                questionary.finalizationPageMessage = msg;
                questionary.isShowFinalizationPage = !questionary.finalizationPageMessage.Equals("");
            }
            #endregion
            return questionary;
        }
    }
}
