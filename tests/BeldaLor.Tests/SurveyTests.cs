/*
 * Drives the app through one climate survey from start to submit against a locally started server,
 * then checks what the server stored. Each step sends a text command through app.Run and checks
 * the screen text it returns, so every command acts on the screen the one before left. The test
 * walks through all seven main questions and the follow-ups opened by the chosen answers, then
 * submits. It ends by reading ana's answer sheet from the same server data object it fetched
 * before login and comparing each stored answer with what was tapped or typed.
 */
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Answer a survey (SurveyControl → WizardGrid → WizardMainPage and its question types).
    [Collection("App")]
    public class SurveyTests
    {
        [Fact]
        public async Task AnaAnswersTheClimateSurveyWithEveryQuestionType()
        {
            var (server, app) = await AppStartTests.startWithServer();
            // await using disposes the server when the block ends, including when an assertion
            // throws partway through.
            await using (server)
            {
                // Taken before login so that the same object can be used later to check the
                // explanation text and read the stored answer sheet.
                ServerQuestionary climate = server.Services.GetRequiredService<ServerHost>().Data.Surveys.Find(s => s.Id == 501);
                await AppStartTests.login(app, "ana", "ana123");

                await AppStartTests.openFromMenu(app, "Surveys and votes", "Available questionnaires");
                string screen = await AppStartTests.waitFor(app, "Return to the office");
                Assert.Contains("1. Workplace climate 2026 | Created on | 12/01/2026 | Completion | 0%", screen);
                // The survey opens on its explanation, then its questions.
                Assert.Contains(climate.Explanation, await app.Run("tap Start"));
                // The first Start tap shows the explanation and the second moves on to the
                // questions.
                await app.Run("tap Start");
                screen = await AppStartTests.waitFor(app, "QUESTION 1 OF 7");
                Assert.Contains("How do you rate your workplace overall?", screen);

                // The required first question left empty is refused; its help is shown.
                Assert.Contains("This question must be answered.", await app.Run("tap btNext"));
                // Dismisses the refusal message so the question page is back before help is
                // opened.
                await app.Run("answer Continue");
                Assert.Contains("Think of the last six months.", await app.Run("tap btnHelp"));
                await app.Run("tap Close");
                await app.Run("tap Good");
                // "Good" opens its follow-up: a rule from 1 to 5.
                Assert.Contains("How likely are you to recommend us as an employer?", await app.Run("tap btNext"));
                await app.Run("tap 4");
                // "4" opens its own two follow-ups; when they are done, "Good"'s second follow-up
                // comes: a number answered with 0, so no alternative is picked.
                Assert.Contains("What keeps you from giving a 5?", await app.Run("tap Next"));
                await app.Run("type editor \"More remote days.\"");
                Assert.Contains("How many friends did you tell about our openings?", await app.Run("tap Next"));
                await app.Run("type numericTextBox 2");
                Assert.Contains("How many times did you recommend us this year?", await app.Run("tap Next"));
                await app.Run("type numericTextBox 0");
                // Once the nested follow-ups are finished, the main sequence resumes at question
                // 2.
                Assert.Contains("QUESTION 2 OF 7", await app.Run("tap Next"));
                await app.Run("tap \"Meal voucher\"");
                await app.Run("tap \"Health plan\"");
                Assert.Contains("QUESTION 3 OF 7", await app.Run("tap btNext"));
                await app.Run("type numericTextBox 12");
                Assert.Contains("QUESTION 4 OF 7", await app.Run("tap btNext"));
                await app.Run("type editor \"Shorter meetings.\"");
                Assert.Contains("QUESTION 5 OF 7", await app.Run("tap btNext"));
                await app.Run("tap Communication");
                await app.Run("type numericTextBox 8");
                Assert.Contains("QUESTION 6 OF 7", await app.Run("tap btNext"));
                await app.Run("slide rangeSlider 7");
                Assert.Contains("QUESTION 7 OF 7", await app.Run("tap btNext"));
                await app.Run("pick SfComboBox 3");
                Assert.Contains("Do you want to submit your answers?", await app.Run("tap btNext"));
                // Its closing page shows the final message.
                Assert.Contains("Thank you for answering the climate survey.", await app.Run("answer Submit"));
                await app.Run("tap Close");
                // Waiting for a one-item list confirms that the submitted survey left the
                // available list.
                screen = await AppStartTests.waitFor(app, "list lstWizards: 1 items");
                Assert.DoesNotContain("Workplace climate 2026", screen);
                Assert.Contains("1. Return to the office", screen);

                // 101 is the employee id that ana's punches carry in the clock tests.
                ServerAnswerSheet sheet = climate.Sheet(101);
                Assert.True(sheet.Finalized);
                // Follow-ups carry their own question ids (8, 10 and 11 are checked here). Find
                // returns null for an id with no answer, so a missing answer fails at the property
                // access.
                ServerAnswer answer(int q) => sheet.Answers.Find(a => a.QuestionId == q);
                Assert.Equal(new[] { 101 }, answer(1).Alternatives);
                Assert.Equal(4.0, answer(8).Value);
                Assert.Equal(("More remote days.", 2.0), (answer(10).Text, answer(11).Value));
                Assert.Equal(new[] { 201, 202 }, answer(2).Alternatives);
                Assert.Equal(12.0, answer(3).Value);
                Assert.Equal("Shorter meetings.", answer(4).Text);
                // The tapped alternative and its typed number are checked together at index 0 of
                // their two lists.
                Assert.Equal((501, 8.0), (answer(5).Alternatives[0], answer(5).Values[0]));
                Assert.Equal(7.0, answer(6).Value);
                // Picking the combo box's item 3 is stored as alternative 703.
                Assert.Equal(new[] { 703 }, answer(7).Alternatives);
            }
        }
    }
}
