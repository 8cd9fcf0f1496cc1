/*
 * Checks the time sheet screens against the server's TimesheetData. It covers month totals and a
 * day's detail for user ana, a manager finding her in his team, and adjustments that excuse an
 * absence with an attachment and add a punch. The open helper logs ana in, opens the given object
 * from the Time and attendance menu and waits for the month list. It then returns the server, the
 * session and the server's timesheet data, so each test can check what was stored. Every test
 * disposes the server with await using.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Ana's time sheet by month, and its regularisation, against data.json's timesheet.
    [Collection("App")]
    public class TimesheetTests
    {
        // ana logs in and opens pObject from the menu's Time and attendance.
        private static async Task<(WebApplication, HostSession, TimesheetData)> open(string pObject)
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await AppStartTests.login(app, "ana", "ana123");
            await AppStartTests.openFromMenu(app, "Time and attendance", pObject);
            // Waiting for lstMonths ensures the page has loaded, so tests may read app.Screen()
            // without waiting again.
            await AppStartTests.waitFor(app, "lstMonths");
            // The data object is the server's own, so changes sent through the app can be read on
            // it after each save.
            return (server, app, server.Services.GetRequiredService<ServerHost>().Data.Timesheet);
        }

        [Fact]
        public async Task AnaSeesHerMonthsTotalsAndADaysPunchesAndEvents()
        {
            (WebApplication server, HostSession app, _) = await open("Timesheet");
            await using (server)
            {
                // The newest month first: three days, the balance brought and the balance now.
                string december = app.Screen();
                // Screen() reads the current page without acting; this works because open already
                // waited for it.
                Assert.Contains("list lstTimesheetEvents: 3 items", december);
                // The middle column is matched loosely with [^|]+, so only the date and the day's
                // -04:00 balance are fixed.
                Assert.Matches(@"2\. 02/12 \| [^|]+ \| -04:00", december);
                Assert.Matches(@"Current balance \(-\)\s+08:45", december);
                string day = await app.Run("tap 02/12");
                // Punch labels and their times are on separate lines of the screen text, hence the
                // newline separators.
                Assert.Contains("In 1\n08:00\nOut 1\n12:00", day);
                Assert.Contains("Absence\n04:00", day);
                await app.Run("back");
                string november = await app.Run("tap NOV");
                Assert.Contains("list lstTimesheetEvents: 4 items", november);
                Assert.Matches(@"4\. 05/11 \| [^|]+ \| -00:45", november);
            }
        }

        [Fact]
        public async Task BrunoPicksAnaInHisTeamThenSeesHerTimesheet()
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await using (server)
            {
                await AppStartTests.login(app, "bruno", "bruno123");
                await AppStartTests.openFromMenu(app, "Time and attendance");
                await app.Run("tap \"Your team\"");
                await app.Run("tap Timesheet");
                // Waiting for a second team member shows the full list has loaded before the
                // search narrows it.
                Assert.Contains("2. Carla Dias Rocha | Clerk", await AppStartTests.waitFor(app, "Carla"));
                await app.Run("type txtSearchTerm ana");
                // The search term filters the list down to a single entry, which is then tapped by
                // its index.
                Assert.Contains("1. Ana Paula Souza | HR Analyst", await AppStartTests.waitFor(app, "lstEmployees: 1 items"));
                await app.Run("tap 1");
                Assert.Matches(@"2\. 02/12 \| [^|]+ \| -04:00", await AppStartTests.waitFor(app, "02/12"));
            }
        }

        [Fact]
        public async Task AnaExcusesAnAbsenceWithAnAttachmentAndAddsAPunch()
        {
            (WebApplication server, HostSession app, TimesheetData data) = await open("Adjust timesheet");
            await using (server)
            {
                string picture = Path.Combine(AppStartTests.newDataFolder(), "note.png");
                // The attachment is written from a fixed base64 text into a fresh data folder, so
                // the test needs no file on disk beforehand.
                File.WriteAllBytes(picture, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
                Assert.Contains("1. 02 / December | Absence", app.Screen());
                await app.Run("toggle btnSomenteDivergencia");
                await app.Run("tap 02 / December");
                await app.Run("tap Absence");
                await app.Run("tap Change event");
                await app.Run("tap Medical leave");
                await app.Run("tap Medical certificate");
                await app.Run("type JustifManual \"Doctor's note\"");
                await app.Run("tap Next");
                await app.Run("file " + picture);
                await app.Run("tap Attach file");
                await app.Run("tap Select an image");
                await app.Run("tap Send adjustment");
                await AppStartTests.askRatingLater(app);
                // The event is read back from the server data after the app has sent the
                // adjustment.
                TimesheetEvent absence = data.Event(120202);
                Assert.Equal(("Medical leave", "excused", 1, "Doctor's note"), (absence.Name, absence.Status, absence.JustificationId, absence.Justification));
                // Both the attachment's name and its content must be stored; FromBase64String also
                // throws if the content is not valid base64.
                Assert.NotEqual("", absence.AttachmentName);
                Assert.NotEmpty(Convert.FromBase64String(absence.Attachment));
                Assert.Contains("2. Medical leave | 04:00", await app.Run("back"));

                // A punch added on the 1st: the server asks for a reason, so an empty one is refused.
                await app.Run("back");
                await app.Run("tap 01 / December");
                await app.Run("tap btnIncluirMarcacao");
                await app.Run("type InputTimeField 18:10");
                await app.Run("tap Forgot to punch");
                string refused = await app.Run("tap Save");
                // The screen text is passed as the failure message, so a failing run shows what
                // appeared instead of the alert.
                Assert.True(refused.Contains("-- alert"), refused);
                // Dismissing the alert leaves the punch form open for the reason to be added.
                await app.Run("answer Ok");
                await app.Run("type JustifManual \"Clock was down\"");
                string saved = await app.Run("tap Save");
                Assert.Contains("Timesheet changes saved.", saved);
                await AppStartTests.askRatingLater(app);
                // Finds the new punch by its time among the day's punches, then checks it is
                // manual, with occurrence 1 and the typed remark.
                TimesheetPunch punch = data.Day(1201).Punches.Find(p => p.Time == "18:10");
                Assert.Equal((true, 1, "Clock was down"), (punch.Manual, punch.Occurrence, punch.Remarks));
            }
        }
    }
}
