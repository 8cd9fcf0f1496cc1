/*
 * Declares a void callback type with no arguments for questionnaire events.
 */
namespace BeldaLor.Pages.QuestionsWizard
{
    public delegate void HandleEventQuestionary();
}
