/*
 * Drives the app against a started server as one logged-in user. It searches the employee list,
 * opens a colleague's data, triggers the call and mail actions, then walks the org chart to the
 * same colleague. Console output goes to a StringWriter while the call and mail taps run, because
 * their effects are checked only through what they print. The finally block puts the real writer
 * back even when an assertion throws.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace BeldaLor.Tests
{
    // Find a colleague in the employee list (ContratadosXLocalAlfaMobile) or the org chart
    // (NewHierarquiasWebGrid), open their data (PersonalInfo) and call or mail them.
    [Collection("App")]
    public class ColleagueTests
    {
        /// <summary>
        /// These are icon characters rather than labels, so taps find these buttons by their glyph
        /// text.
        /// </summary>
        private const string PHONE = "\uf095", EMAIL = "\uf0e0", INFO = "\uf05a";

        [Fact]
        public async Task AnaFindsHerDirectorByJobTitleAndInTheOrgChartThenCallsAndMailsHer()
        {
            var (server, app) = await AppStartTests.startWithServer();
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            await using (server)
            {
                try
                {
                    await AppStartTests.login(app, "ana", "ana123");
                    await AppStartTests.openFromMenu(app, "Employees");
                    // Carriage returns are stripped so that expected text written with \n matches
                    // the screen.
                    string screen = (await AppStartTests.waitFor(app, "Helena")).Replace("\r", "");
                    Assert.Contains("list lstEmployees: 5 items", screen);
                    Assert.Contains("1. Ana Paula Souza | HR Analyst | Payroll\n  2. Bruno Lima Costa", screen);
                    // The search ignores case: "director" keeps only the entry titled "HR
                    // Director", taking the list from 5 items to 1.
                    await app.Run("type txtSearchTerm director");
                    screen = await AppStartTests.waitFor(app, "lstEmployees: 1 items");
                    Assert.Contains("1. Helena Prado Nunes | HR Director", screen);

                    await app.Run("tap 1");
                    screen = await AppStartTests.waitFor(app, "Corporate mobile");
                    Assert.StartsWith("== PersonalInfo", screen);
                    Assert.Contains("4. E-mail | helena@example.com", screen);
                    Assert.DoesNotContain("Request update", screen);
                    Console.SetOut(printed);
                    await app.Run("tap " + PHONE);
                    await app.Run("tap " + EMAIL);
                    // The console is restored straight after the two taps so later output goes to
                    // the real console.
                    Console.SetOut(console);
                    Assert.Contains("[PhoneDialer] would dial +55 11 955501040", printed.ToString());
                    Assert.Contains("[Email] to helena@example.com: <html>Hello <b>Helena Prado Nunes</b>", printed.ToString());

                    // The chart starts around Ana; a tap on her manager shows his peers too.
                    await AppStartTests.openFromMenu(app, "Org chart");
                    screen = await AppStartTests.waitFor(app, "Carla Dias Rocha");
                    Assert.StartsWith("== OrgChart", screen);
                    Assert.DoesNotContain("Diego", screen);
                    await app.Run("tap \"Bruno Lima Costa\"");
                    screen = await AppStartTests.waitFor(app, "Diego Alves Pinto");
                    // Splitting on "[this]" gives one more piece than there are markers, so six
                    // pieces means five entries carry the marker.
                    Assert.Equal(5, screen.Split("[this]").Length - 1);
                    await app.Run("tap " + INFO);
                    screen = await AppStartTests.waitFor(app, "Corporate mobile");
                    Assert.Contains("Helena Prado Nunes\n  HR Director", screen.Replace("\r", ""));
                }
                finally
                {
                    Console.SetOut(console);
                }
            }
        }
    }
}
