/*
 * Declares a questionnaire wizard component. It fetches questionnaires and a questionnaire's
 * questions, and saves one with a QuestionaryUserActions choice or cancels it. It also tears down
 * the questionnaire and the grid through tasks that yield no result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.RemoteComponents.QuestionsWizard.Model;

namespace PelneRix.RemoteComponents.QuestionsWizard.Service
{
    public interface IWizardQuestionService : IRemoteBaseComponentService
    {
        Task<List<Questionary>> getQuestionaries();
        Task<List<Question>> getQuestions(Questionary questionary);
        Task<(bool success, string message)> saveQuestionary(Questionary pQuestionary, QuestionaryUserActions pQuestionaryUserActions);
        Task<(bool success, string message)> cancelQuestionary(Questionary pQuestionary);
        Task destroyQuestionary();
        Task destroyGrid();
    }
}
