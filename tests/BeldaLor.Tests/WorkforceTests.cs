/*
 * End-to-end tests of the work-schedule panel, driving the app through text commands (tap, type,
 * pick, answer, back) sent via HostSession.Run. Each command returns the screen as text, so each
 * test checks both what the screen shows and what the in-process server's WorkforceData holds.
 * Every test starts its own server and app and disposes the server when its using block ends.
 * Dates are worked out from today's month, so the expected cells follow the calendar the panel
 * opens on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // The work-schedule panel (UserPanelWFM on WorkforceEscalaTrabalho): request a day off, swap one
    // with a colleague who then approves it, cancel a request.
    [Collection("App")]
    public class WorkforceTests
    {
        // The panel opens on this month; ana works Monday to Friday, bruno and carla are off on Mondays.
        private static DateTime firstMonday()
        {
            // The loop starts on the 1st of the month and moves forward at most six days. For
            // example, if the 1st is a Thursday, the 5th is returned. The result is always between
            // the 1st and the 7th, so adding up to seven days stays in the same month.
            DateTime day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            while (day.DayOfWeek != DayOfWeek.Monday)
                day = day.AddDays(1);
            return day;
        }

        // The calendar cell of the day: its number over its day type's code.
        private static string cell(DateTime pDay, string pCode) => "\n" + pDay.Day + "\n" + pCode + "\n";

        /// <summary>
        /// The return value comes from waitFor, which waits until the "[Request day off]" button is
        /// on screen, meaning the calendar has loaded. Callers can then assert on its cells
        /// straight away.
        /// </summary>
        private static async Task<string> openPanel(HostSession pApp, string pObject = "Work schedule")
        {
            await AppStartTests.openFromMenu(pApp, "Time and attendance", pObject);
            return await AppStartTests.waitFor(pApp, "[Request day off]");
        }

        // Ana asks for a day off on pDay, giving pReason (the unit asks for one).
        private static async Task<string> requestDayOff(HostSession pApp, DateTime pDay, string pType, string pReason)
        {
            // The day has to be selected before "Request day off" is tapped, so the order of these
            // taps matters.
            await pApp.Run("tap " + pDay.Day);
            await pApp.Run("tap \"Request day off\"");
            await pApp.Run("tap \"" + pType + "\"");
            await pApp.Run("type JustifManual \"" + pReason + "\"");
            await pApp.Run("tap Save");
            // Waiting for the panel again after Save means the returned screen already shows the
            // new day type in the cell.
            return await AppStartTests.waitFor(pApp, "[Request day off]");
        }

        [Fact]
        public async Task AnaRequestsADayOffWithAReasonAndSavesItAndTheRosterShowsIt()
        {
            // The server and app are fresh for this test, so the requests list starts empty and
            // the Assert.Single checks below hold.
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                // The server's own workforce data is read through dependency injection, so request
                // states can be checked directly rather than only through the screen.
                WorkforceData workforce = server.Services.GetRequiredService<ServerHost>().Data.Workforce;
                DateTime monday = firstMonday();
                await AppStartTests.login(app, "ana", "ana123");
                string screen = await openPanel(app);
                // The invariant culture makes the heading an English month name followed by the
                // year.
                Assert.Contains(DateTime.Today.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture), screen);
                // Ana's first Monday shows as a work day (T), and the Saturday five days later
                // shows as a day off (F).
                Assert.Contains(cell(monday, "T"), screen);
                Assert.Contains(cell(monday.AddDays(5), "F"), screen);

                screen = await app.Run("tap " + monday.Day);
                Assert.Contains("2. Bruno Lima Costa", screen);
                Assert.Contains("3. Carla Dias Rocha", screen);
                await app.Run("tap \"Request day off\"");
                screen = await app.Run("tap \"Hours-bank day off\"");
                Assert.Contains("Enter a justification for the request", screen);
                // No reason: the unit wants one.
                Assert.Contains("A justification is required.", await app.Run("tap Save"));
                await app.Run("answer OK");
                await app.Run("type JustifManual Dentist");
                await app.Run("tap Save");
                Assert.Contains(cell(monday, "BH"), await AppStartTests.waitFor(app, "[Request day off]"));
                // The request object stays linked to the server data, so its State can be checked
                // again after BtnSalvar.
                WorkforceRequest request = Assert.Single(workforce.Requests);
                Assert.Equal(("draft", 101, monday, 3, "Dentist"), (request.State, request.Days[0].EmployeeId, request.Days[0].Date, request.Days[0].DayTypeId, request.Reason));

                // Saving in the panel only keeps the request as a draft. BtnSalvar is what turns
                // it into "sent", and a rating prompt follows, which askRatingLater answers.
                await app.Run("tap BtnSalvar");
                await AppStartTests.askRatingLater(app);
                Assert.Equal("sent", request.State);
                // Saved: the panel closes without asking, and shows the request when opened again.
                await app.Run("back");
                Assert.StartsWith("== WorkAreaObjectsList", await AppStartTests.waitFor(app, "== WorkAreaObjectsList"));
                Assert.Contains(cell(monday, "BH"), await openPanel(app, "Work schedule"));
            }
        }

        [Fact]
        public async Task AnaSwapsADayOffWithBrunoWhoApprovesIt()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                WorkforceData workforce = server.Services.GetRequiredService<ServerHost>().Data.Workforce;
                // This is the second Monday of the month, which is always between the 8th and the
                // 14th.
                DateTime monday = firstMonday().AddDays(7);
                // This finds the month's first Saturday. For example, if the 1st is a Thursday, it
                // is the 3rd. Bruno's offered dates start at this Saturday.
                DateTime saturday = new DateTime(monday.Year, monday.Month, 1);
                while (saturday.DayOfWeek != DayOfWeek.Saturday)
                    saturday = saturday.AddDays(1);
                await AppStartTests.login(app, "ana", "ana123");
                await openPanel(app);

                // Her Monday for a Saturday of bruno's: the colleagues off on Monday, then the days he works and she doesn't.
                await app.Run("tap " + monday.Day);
                string screen = await app.Run("tap \"Swap day off\"");
                Assert.Contains("1. Bruno Lima Costa", screen);
                Assert.Contains("2. Carla Dias Rocha", screen);
                Assert.Contains("Select an employee to swap the day off on " + monday.ToString("dd/MM/yyyy") + "\n", screen);
                screen = await app.Run("tap \"Bruno Lima Costa\"");
                Assert.Contains("1. " + saturday.ToString("dd/MM/yyyy"), screen);
                Assert.Contains("2. " + saturday.AddDays(7).ToString("dd/MM/yyyy"), screen);
                await app.Run("pick LstTrocarFolgaDate 1");
                await app.Run("type JustifManual \"Family visit\"");
                await app.Run("tap Save");
                screen = await AppStartTests.waitFor(app, "[Request day off]");
                // Before bruno approves, ana's calendar already shows the swap: Monday off and
                // Saturday worked.
                Assert.Contains(cell(monday, "F"), screen);
                Assert.Contains(cell(saturday, "T"), screen);

                // Leaving with the swap unsaved: the panel asks, and Save sends it to bruno.
                Assert.Contains("You have unsaved changes.", await app.Run("back"));
                await app.Run("tap Save");
                await AppStartTests.askRatingLater(app);
                WorkforceRequest swap = Assert.Single(workforce.Requests);
                Assert.Equal("sent", swap.State);
                // These steps back out of the panel and log out, so bruno can log in on the same
                // app session.
                await app.Run("back");
                await app.Run("back");
                await app.Run("tap menu");
                await app.Run("tap btnExit");

                await AppStartTests.login(app, "bruno", "bruno123");
                screen = await openPanel(app);
                Assert.Contains(cell(monday, "T"), screen);
                screen = await app.Run("tap \"Received requests\"");
                // Each received request is shown as one row: the sender, two icon glyphs, both
                // dates and the reason.
                Assert.Contains("1. Ana Paula Souza | \uf00c | \uf00d | Day off given: " + monday.ToString("dd/MM/yyyy") + " | New day off: " + saturday.ToString("dd/MM/yyyy") + " | Reason: Family visit", screen);
                // Tapping the first glyph on row 1 approves the swap, as the approved-state check
                // below confirms.
                await app.Run("tap \"1.\uf00c\"");
                // Bruno's Saturday turning to F is used as the sign that the approval has been
                // applied and the calendar refreshed.
                screen = await AppStartTests.waitFor(app, cell(saturday, "F"));
                Assert.Equal("approved", swap.State);
                Assert.Contains(cell(monday, "T"), screen);
                Assert.Contains(cell(saturday, "F"), screen);
                // The day types are exchanged in the data for both people: 102 now works Monday
                // and is off Saturday, and 101 has the reverse.
                Assert.Equal(("Work day", "Day off"), (workforce.DayType(102, monday).Name, workforce.DayType(102, saturday).Name));
                Assert.Equal(("Day off", "Work day"), (workforce.DayType(101, monday).Name, workforce.DayType(101, saturday).Name));
                Assert.Contains("Day off swap offers", await app.Run("tap \"Received requests\""));
                Assert.Contains("No day off swap offers.", app.Screen());
            }
        }

        [Fact]
        public async Task AnaCancelsADayOffRequestAndDiscardsAnother()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                WorkforceData workforce = server.Services.GetRequiredService<ServerHost>().Data.Workforce;
                DateTime monday = firstMonday();
                await AppStartTests.login(app, "ana", "ana123");
                // Menu object 266, "Request day off", is the same panel.
                Assert.StartsWith("== RequestDayOff \"Request day off\"", await openPanel(app, "Request day off"));
                Assert.Contains(cell(monday, "F"), await requestDayOff(app, monday, "Day off", "Moving house"));
                await app.Run("tap BtnSalvar");
                await AppStartTests.askRatingLater(app);

                // The day asked for offers only its cancellation.
                await app.Run("tap " + monday.Day);
                string screen = await app.Run("tap \"Request day off\"");
                // Only one option is listed for a day that already has a request, and that option
                // is the cancellation.
                Assert.Contains("list LstSolicitacaoFolga: 1 items", screen);
                await app.Run("tap \"Cancel day off\"");
                await app.Run("type JustifManual \"Not moving after all\"");
                await app.Run("tap Save");
                // Waiting for the cell to go back to T confirms the cancellation has reached the
                // calendar.
                Assert.Contains(cell(monday, "T"), await AppStartTests.waitFor(app, cell(monday, "T")));
                Assert.Equal("cancelled", Assert.Single(workforce.Requests).State);

                // A request not saved is discarded on leaving.
                Assert.Contains(cell(monday.AddDays(1), "BH"), await requestDayOff(app, monday.AddDays(1), "Hours-bank day off", "Errands"));
                Assert.Contains("You have unsaved changes.", await app.Run("back"));
                await app.Run("tap Discard");
                Assert.StartsWith("== WorkAreaObjectsList", await AppStartTests.waitFor(app, "== WorkAreaObjectsList"));
                // Discarding keeps the request in the list and only marks it "discarded", so both
                // requests remain, in the order they were made.
                Assert.Equal(new[] { "cancelled", "discarded" }, workforce.Requests.Select(r => r.State));
                // The discarded day shows again as a work day when the panel is reopened.
                Assert.Contains(cell(monday.AddDays(1), "T"), await openPanel(app, "Work schedule"));
            }
        }
    }
}
