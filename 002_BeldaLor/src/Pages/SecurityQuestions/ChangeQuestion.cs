/*
 * Declares a void callback type with no arguments for changing a question.
 */
namespace BeldaLor.Pages.SecurityQuestions
{
    public delegate void ChangeQuestion();
}
