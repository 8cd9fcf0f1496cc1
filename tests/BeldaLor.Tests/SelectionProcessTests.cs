/*
 * Drives the app as user ana through the selection process screens against a server started by
 * AppStartTests.startWithServer. Each step is checked twice: on the rendered screen text, and in
 * the server's ServerSelectionProcess.Applications. The test applies once with a letter and finds
 * the opening in the signed-up list. It then applies again and expects a refusal, with the stored
 * count unchanged.
 */
using System.Linq;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Apply to an internal job opening; a second application to it is refused.
    [Collection("App")]
    public class SelectionProcessTests
    {
        [Fact]
        public async Task AnaAppliesToTheMobileDeveloperOpeningOnceAndSeesItAmongHerApplications()
        {
            // The await using below disposes the server when the test ends, even after a failed
            // assertion.
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                // The server-side record is read directly, so the asserts check what the app
                // actually sent.
                ServerSelectionProcess process = server.Services.GetRequiredService<ServerHost>().Data.SelectionProcess;
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Processos Seletivos");
                string screen = await AppStartTests.waitFor(app, "Human resources");
                Assert.Contains("1. Technology | 2 Vagas", screen);
                Assert.Contains("2. Human resources | 1 Vaga", screen);

                await app.Run("tap Technology");
                screen = await AppStartTests.waitFor(app, "Mobile developer");
                Assert.Contains("1. Data analyst | Publicado em: 27/11/2026", screen);
                Assert.Contains("2. Mobile developer | Publicado em: 20/11/2026", screen);
                await app.Run("tap \"Mobile developer\"");
                await AppStartTests.waitFor(app, "Sign up");
                await app.Run("type Apresentation \"I built the time clock app.\"");
                await app.Run("tap \"Sign up\"");
                Assert.Contains("Inscrição realizada com sucesso", await AppStartTests.waitFor(app, "Inscrição realizada com sucesso"));
                // Single fails on zero or on several applications for employee 101, so this also
                // proves the tap sent exactly one.
                ServerApplication applied = process.Applications.Single(a => a.EmployeeId == 101);
                Assert.Equal((11, "I built the time clock app."), (applied.OpeningId, applied.Letter));

                // The openings she applied to: this one alone, with her letter.
                await AppStartTests.waitFor(app, "== SelectionProcessResume");
                await app.Run("tap \"Signed up\"");
                // The list reports its item count, so waiting for "1 items" confirms this opening
                // is the only one listed.
                screen = await AppStartTests.waitFor(app, "1 items");
                Assert.Contains("1. Mobile developer", screen);
                Assert.DoesNotContain("Data analyst", screen);
                await app.Run("tap \"Mobile developer\"");
                Assert.Contains("editor Apresentation: \"I built the time clock app.\"", await AppStartTests.waitFor(app, "Apresentation"));
                await app.Run("back");

                // Applying again is refused.
                await app.Run("tap Available");
                await AppStartTests.waitFor(app, "Data analyst");
                await app.Run("tap \"Mobile developer\"");
                await AppStartTests.waitFor(app, "Sign up");
                // Run returns the screen after the tap, so the refusal is read from its result
                // without a waitFor.
                Assert.Contains("You have already applied to this opening.", await app.Run("tap \"Sign up\""));
                // The refusal must leave exactly one application for employee 101.
                Assert.Single(process.Applications, a => a.EmployeeId == 101);
            }
        }
    }
}
