using System;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Vote in an election (ListElectionsVotingView → MyPendingElectionView → SelectedCandidateView).
    [Collection("App")]
    public class ElectionTests
    {
        [Fact]
        public async Task AnaVotesOnceThenUndoesHerVote()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerElection cipa = server.Services.GetRequiredService<ServerHost>().Data.Elections.Find(e => e.Id == 11);
                await AppStartTests.login(app, "ana", "ana123");
                // Reopens the CIPA election (the first in the list) from the menu.
                async Task openCipa()
                {
                    await AppStartTests.openFromMenu(app, "Surveys and votes", "Elections");
                    await AppStartTests.waitFor(app, "Staff council");
                    await app.Run("tap 1");
                    await AppStartTests.waitFor(app, "Fabio Nunes");
                }

                string screen = await AppStartTests.openFromMenu(app, "Surveys and votes", "Elections");
                screen = await AppStartTests.waitFor(app, "Staff council");
                Assert.Contains("1. CIPA |", screen);
                Assert.Contains("2. Staff council", screen);
                await app.Run("tap 1");
                screen = await AppStartTests.waitFor(app, "Fabio Nunes");
                // The app adds the year to the election's name.
                Assert.Contains("Election CIPA " + DateTime.Now.Year + "\n", screen.Replace("\r", ""));
                Assert.Contains("2. Elisa Ramos | Accountant", screen);
                await app.Run("tap 2");
                Assert.Contains("1. Elisa Ramos", await app.Run("tap Vote"));
                Assert.Contains("Your vote was sent successfully.", await app.Run("tap btnConfirmVote"));
                await app.Run("answer Done");
                Assert.Equal(202, Assert.Single(cipa.Votes, v => v.EmployeeId == 101).CandidateId);

                // A second vote in the same election is refused; undone, the vote is gone.
                await openCipa();
                await app.Run("tap 3");
                await app.Run("tap Vote");
                Assert.Contains("You have already voted in this election.", await app.Run("tap btnConfirmVote"));
                Assert.Equal(202, Assert.Single(cipa.Votes, v => v.EmployeeId == 101).CandidateId);
                // Refused, the vote is not told as sent.
                Assert.DoesNotContain("Your vote was sent successfully.", await app.Run("answer OK"));
                await openCipa();
                Assert.Contains("Do you want to undo your vote?", await app.Run("tap \"Cancel vote\""));
                Assert.Contains("Your vote was sent successfully.", await app.Run("answer Undo"));
                Assert.DoesNotContain(cipa.Votes, v => v.EmployeeId == 101);
                await app.Run("answer Done");
                // With no vote left, a second undo is refused and not told as done.
                await openCipa();
                await app.Run("tap \"Cancel vote\"");
                Assert.Contains("You have not voted in this election.", await app.Run("answer Undo"));
                Assert.DoesNotContain("Your vote was sent successfully.", await app.Run("answer OK"));
            }
        }
    }
}
