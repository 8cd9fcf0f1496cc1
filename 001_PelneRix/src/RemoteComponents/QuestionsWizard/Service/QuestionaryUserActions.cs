/*
 * User choices on leaving a questionnaire, numbered 1 to 4.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.QuestionsWizard.Service
{
    public enum QuestionaryUserActions
    {
        quaSaveAndExit = 1,
        quaFinalize,
        quaCancelQuestionary,
        quaExitWithoutSave
    }
}
