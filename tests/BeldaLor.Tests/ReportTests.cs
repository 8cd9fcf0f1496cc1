/*
 * Runs reports from the menu and checks the run history, the server's spool and the downloaded
 * file, and it also opens a dashboard. A run is started with btnExecReport. The finished helper
 * then polls the screen until no row says Generating and returns whatever is shown at that point.
 * The second test sets the menu entry's ExtraParams on the server before login, so the year is
 * supplied without the user being asked.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // Walked from the menu: ana runs her income statement without its year (the run ends
    // as an error), then with one, downloads the PDF made from it and deletes it; she opens a dashboard and sees its figures.
    [Collection("App")]
    public class ReportTests
    {
        // The history once no run is still generating.
        private static async Task<string> finished(HostSession app)
        {
            string screen = app.Screen();
            // Stops at the first screen without Generating or after 40 waits of 250 ms, about ten
            // seconds. It never throws, so a run still going fails on the caller's next assertion
            // instead of hanging.
            for (int i = 0; i < 40 && screen.Contains("Generating"); i++)
            {
                await Task.Delay(250);
                screen = app.Screen();
            }
            return screen;
        }

        [Fact]
        public async Task AnaRunsAReportDownloadsItAndDeletesIt()
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerData data = server.Services.GetRequiredService<ServerHost>().Data;
                await AppStartTests.login(app, "ana", "ana123");
                Assert.Contains("1. Income statement | ID: 501", await AppStartTests.openFromMenu(app, "Reports"));

                // The year left empty: the run ends as an error.
                await app.Run("tap 1");
                await AppStartTests.waitFor(app, "Year | Not provided");
                await app.Run("tap btnExecReport");
                // A run without a year still ends in the history, as a failed row, rather than
                // being refused at the start.
                Assert.Contains("1. Income statement | PDF | The report could not be generated.", await finished(app));

                await app.Run("tap Reports");
                await app.Run("tap 1");
                await AppStartTests.waitFor(app, "Year | Not provided");
                // The first parameter opens a number prompt, which is filled with the year and
                // confirmed with OK.
                await app.Run("tap 1");
                await app.Run("type \"Enter a number\" 2025");
                await app.Run("tap OK");
                await app.Run("tap btnExecReport");
                Assert.Contains("1. Income statement | PDF | 1 pages", await finished(app));
                // The last spool entry is the run just made; an empty Error and the user as owner
                // show the server ran it for this login.
                ServerSpoolFile made = data.Spool.Last();
                Assert.Equal(("ana", ""), (made.User, made.Error));

                await app.Run("tap 1");
                // The download asks for storage access first.
                await AppStartTests.waitFor(app, "[Allow]");
                await app.Run("answer Allow");
                string file = Path.Combine(DeviceStandIn.DataFolder, "files", "Reports", made.FileName);
                Assert.True(File.Exists(file));
                // Latin1 maps each byte to one char, so the PDF's binary parts cannot break the
                // decoding and text such as the year stays searchable.
                string text = Encoding.Latin1.GetString(File.ReadAllBytes(file));
                Assert.StartsWith("%PDF", text);
                Assert.Contains("(Year: 2025)", text);

                // Swiped, its delete button (a trash glyph), confirmed.
                await app.Run("swipe lstReportsHistory 1");
                await app.Run("tap \uf2ed");
                await AppStartTests.waitFor(app, "[Delete]");
                await app.Run("answer Delete");
                // Deleting removes the spool entry; the history then drops to three rows, and the
                // deleted row is matched by its page count and end time in the list's format.
                Assert.DoesNotContain(data.Spool, f => f.FileName == made.FileName);
                Assert.DoesNotContain("1 pages | " + made.End.ToString("MM/dd/yyyy HH:mm"), await AppStartTests.waitFor(app, "3 items"));
            }
        }

        [Fact]
        public async Task AnaRunsAReportWhoseYearItsMenuEntryFixes()
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerData data = server.Services.GetRequiredService<ServerHost>().Data;
                // Flattens the work areas down to their objects and sets the extra parameters of
                // object 9001, in name=value form, before the app loads its menu.
                data.WorkAreas.SelectMany(w => w.Children).SelectMany(c => c.Objects).First(o => o.Id == 9001).ExtraParams = "Ano=2025";
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Reports");
                await app.Run("tap 1");
                // With the year fixed by the menu entry, the parameter screen lists no Year row,
                // and the run still succeeds.
                Assert.DoesNotContain("Year |", await AppStartTests.waitFor(app, "btnExecReport"));
                await app.Run("tap btnExecReport");
                Assert.Contains("1. Income statement | PDF | 1 pages", await finished(app));
            }
        }

        [Fact]
        public async Task AnaSeesHerDashboardsAndOpensOne()
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await using (server)
            {
                await AppStartTests.login(app, "ana", "ana123");
                string screen = await AppStartTests.openFromMenu(app, "Dashboard");
                Assert.Contains("1. My absences", screen);
                Assert.Contains("3. My pay history", screen);
                screen = await app.Run("tap \"My overtime\"");
                Assert.StartsWith("== DashboardWebView \"My overtime\"", screen);
                // The web view's address carries the session id and dashboard id 12 as query
                // parameters.
                Assert.Contains("/.net/MobileDashBoard.aspx?SessionID=", screen);
                Assert.Contains("&id=12&", screen);
                Assert.Contains("| My overtime\n  | Ana Paula Souza\n  | November 2026: 2:00 h\n  | December 2026: 0:30 h", screen);
            }
        }
    }
}
