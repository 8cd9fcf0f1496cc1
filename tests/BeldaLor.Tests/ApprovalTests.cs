/*
 * Checks a manager's decisions on his team's time records from start to end. Each test goes
 * through open, which starts the server and app, logs bruno in, opens one page of his team's Time
 * and attendance and returns the server's live TimesheetData. After tapping in the app, the test
 * reads the Approval value of events and punches from that data. As the asserts show, 1 is still
 * undecided, 2 approved and 3 refused. The other helpers pick December 2026 on the manual entry
 * page and reopen Ana's timesheet, so a decision can also be seen in what the app shows
 * afterwards.
 */
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Bruno, ana's and carla's manager, decides on what they regularised and on the punches they added.
    [Collection("App")]
    public class ApprovalTests
    {
        // bruno logs in and opens pObject from his team's Time and attendance.
        private static async Task<(WebApplication, HostSession, TimesheetData)> open(string pObject)
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await AppStartTests.login(app, "bruno", "bruno123");
            await AppStartTests.openFromMenu(app, "Time and attendance");
            await app.Run("tap \"Your team\"");
            await app.Run("tap \"" + pObject + "\"");
            // The returned data is the object the server changes on each decision, so asserts on
            // it see the results without a new request.
            return (server, app, server.Services.GetRequiredService<ServerHost>().Data.Timesheet);
        }

        // Ana's timesheet as bruno sees it from his team's Timesheet.
        private static async Task<string> anasTimesheet(HostSession app)
        {
            await AppStartTests.openFromMenu(app, "Time and attendance");
            await app.Run("tap \"Your team\"");
            await app.Run("tap Timesheet");
            // The team list is loaded once Carla's name shows, and only then can Ana's row be
            // tapped.
            await AppStartTests.waitFor(app, "Carla");
            await app.Run("tap \"Ana Paula Souza\"");
            // Her timesheet has loaded once a December date appears.
            return await AppStartTests.waitFor(app, "02/12");
        }

        // The manual punches of December 2026: the people who added some.
        private static async Task<string> december(HostSession app)
        {
            await app.Run("tap Year");
            await app.Run("tap 2026");
            await app.Run("tap Month");
            await app.Run("tap December");
            // Next runs the search for the chosen month, and the wait ends once the list shows
            // Carla.
            await app.Run("tap Next");
            return await AppStartTests.waitFor(app, "Carla");
        }

        [Fact]
        public async Task BrunoRefusesAnasJustifiedDelayAndApprovesHerExcusedAbsence()
        {
            (WebApplication server, HostSession app, TimesheetData data) = await open("Approve timesheet");
            await using (server)
            {
                // Ana is the first person with events to approve.
                Assert.Contains("1. Ana Paula Souza | HR Analyst", await AppStartTests.waitFor(app, "Ana Paula"));
                string events = await app.Run("tap 1");
                Assert.Contains("1. 04 / ", events);
                // Her second event, on the 5th, is a justified delay of 45 minutes; the regex
                // skips the weekday and the middle column.
                Assert.Matches(@"2\. 05 / \w+ \| Justified delay \| .* \| 00:45", events);
                // The delay's attachment, with the file name the server holds.
                Assert.Matches(@"== Popup [^=]*Justified delay\n.*\nbus-ticket\.png", await app.Run("tap 2"));
                await app.Run("back");
                // Swiping row 2 shows its Reject action, which removes only that event from the
                // list.
                await app.Run("swipe lstEvents 2");
                Assert.DoesNotContain("Justified delay", await app.Run("tap Reject"));
                await app.Run("tap \"Approve all\"");
                // Approve all asks to Continue first and then approves every event left, which
                // empties the list.
                Assert.Contains("list lstEvents: 0 items", await app.Run("answer Continue"));
                // The refused delay is marked 3 and goes back to its earlier name "Late arrival"
                // with an empty status.
                Assert.Equal((3, "Late arrival", ""), (data.Event(110402).Approval, data.Event(110402).Name, data.Event(110402).Status));
                // The approved absence is marked 2, renamed "Justified absence", and its day no
                // longer debits any time.
                Assert.Equal((2, "Justified absence", 0.0), (data.Event(110301).Approval, data.Event(110301).Name, data.Day(1103).Debited));
                // Ana's November: the absence no longer debited, the delay back as it was.
                await app.Run("back");
                await anasTimesheet(app);
                string november = await app.Run("tap NOV");
                // The 4th of November now shows 00:00 debited, since the absence is excused.
                Assert.Matches(@"3\. 04/11 \| [^|]+ \| 00:00", november);
                // The 5th again shows the late arrival with its 45 minutes.
                Assert.Contains("Late arrival\n00:45", await app.Run("tap 05/11"));
            }
        }

        [Fact]
        public async Task BrunoApprovesCarlasAddedPunchesAndRefusesAnasDay()
        {
            (WebApplication server, HostSession app, TimesheetData data) = await open("Manual entry approval");
            await using (server)
            {
                string people = await december(app);
                // The ".?" matches a one-character column before the name that may be empty.
                Assert.Matches(@"1\. .? \| Ana Paula Souza", people);
                Assert.Matches(@"2\. .? \| Carla Dias Rocha", people);
                // Nothing chosen: the server asks for a choice.
                await app.Run("tap btnAprove");
                // Nothing is selected, so the server answers the confirmed approval with an error
                // and changes nothing.
                Assert.Contains("Select the punches to decide on.", await app.Run("answer Confirmar"));
                await app.Run("answer OK");
                // Selects Carla's row, so her added punches are the ones approved.
                await app.Run("tap 2");
                await app.Run("tap btnAprove");
                await app.Run("answer Confirmar");
                // Once her punches are decided Carla leaves the list, and only Ana is left.
                Assert.DoesNotContain("Carla", await AppStartTests.waitFor(app, "lstContratados: 1 items"));
                // Her added punches on both days are now approved.
                Assert.Equal((2, 2), (data.Day(3201).Punches.Find(p => p.Id == 320104).Approval, data.Day(3202).Punches.Find(p => p.Id == 320201).Approval));

                await app.Run("tap \"Ana Paula Souza\"");
                // Ana's list shows the day she added punches to.
                Assert.Matches(@"1\. .? \| 12/03/2026", await AppStartTests.waitFor(app, "12/03/2026"));
                await app.Run("tap 1");
                await app.Run("tap btnReprove");
                await app.Run("answer Confirmar");
                await AppStartTests.waitFor(app, "lstDatas: 0 items");
                // Refusing the day marks its added punch 3.
                Assert.Equal(3, data.Day(1203).Punches.Find(p => p.Id == 120304).Approval);
                // Ana's 3rd of December without the refused punch.
                await anasTimesheet(app);
                string day = await app.Run("tap 03/12");
                Assert.Contains("Out 1\n12:00", day);
                // The refused 17:00 punch is no longer shown on her day, and the clock punches
                // before it still are.
                Assert.DoesNotContain("17:00", day);
            }
        }

        [Fact]
        public async Task BrunoApprovesOneOfCarlasAddedPunchesAndRefusesTheOther()
        {
            (WebApplication server, HostSession app, TimesheetData data) = await open("Manual entry approval");
            await using (server)
            {
                await december(app);
                await app.Run("tap \"Carla Dias Rocha\"");
                await AppStartTests.waitFor(app, "12/01/2026");
                await app.Run("tap 12/01/2026");
                // The day's clock punches above her two added ones, each row with its own time and day.
                Assert.Matches(@"Carla Dias Rocha\nMarcações do dia:\n08:00   12:00\nlist lstBatidas: 2 items\n  1\. .? \| 13:00 \| .? \| 12/01/2026\n  2\. .? \| 17:00 \| ", await AppStartTests.waitFor(app, "lstBatidas: 2 items"));
                // The tapped row is marked with "*" after its number, which shows it is selected.
                Assert.Matches(@"1\.\* .? \| 13:00 \| ", await app.Run("tap 1"));
                await app.Run("tap btnAprove");
                await app.Run("answer Confirmar");
                // After the approval only the 17:00 punch is left, now as item 1.
                Assert.Matches(@"1 items\n  1\. .? \| 17:00 \| ", await AppStartTests.waitFor(app, "lstBatidas: 1 items"));
                TimesheetDay day = data.Day(3201);
                // Only the selected punch was approved; the other one is still undecided.
                Assert.Equal((2, 1), (day.Punches.Find(p => p.Id == 320103).Approval, day.Punches.Find(p => p.Id == 320104).Approval));
                await app.Run("tap 1");
                await app.Run("tap btnReprove");
                await app.Run("answer Confirmar");
                await AppStartTests.waitFor(app, "lstBatidas: 0 items");
                // The remaining punch is refused on its own.
                Assert.Equal(3, day.Punches.Find(p => p.Id == 320104).Approval);
            }
        }
    }
}
