using System;
using System.IO;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Pages.Timesheet;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace BeldaLor.Tests
{
    // J14 and J15: ana's time sheet by month, and its regularisation, against data.json's timesheet.
    [Collection("App")]
    public class TimesheetTests
    {
        // Until the login and the menu run (issue 9), the page is opened as the menu would: logged in,
        // on a navigation page.
        private static async Task<(WebApplication, HostSession, TimesheetData)> open(Func<Page> pPage)
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            // On a busy machine the set-up's popups can come after its commands ran, and the rating popup of
            // an earlier test stays (both reported): finish them.
            for (int i = 0; i < 10 && !app.Screen().StartsWith("== UserLogin"); i++)
            {
                string screen = app.Screen();
                await (screen.Contains("-- alert") ? app.Run("answer OK") : screen.Contains("entry txtPassword") ? AppStartTests.activate(server, app)
                    : screen.Contains("entry txtDeviceName") ? app.Run("tap Continue") : screen.StartsWith("== ServerConfigManual") ? app.Run("tap Next")
                    : screen.Contains("[Ask me later]") ? app.Run("tap Ask me later") : Task.Delay(1000));
            }
            Assert.True(app.Screen().StartsWith("== UserLogin"), app.Screen());
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                Assert.True(await App.client.login("ana", "ana123", "", ""));
                Application.Current.MainPage = new NavigationPage(new ContentPage());
                App.pushPage(pPage());
            });
            await app.Run("screen");
            return (server, app, server.Services.GetRequiredService<ServerHost>().Data.Timesheet);
        }

        [Fact]
        public async Task AnaSeesHerMonthsTotalsAndADaysPunchesAndEvents()
        {
            (WebApplication server, HostSession app, _) = await open(() => new TimesheetEventsValues(""));
            await using (server)
            {
                // The newest month first: three days, the balance brought and the balance now.
                string december = app.Screen();
                Assert.Contains("list lstTimesheetEvents: 3 items", december);
                Assert.Matches(@"2\. 02/12 \| [^|]+ \| -04:00", december);
                Assert.Matches(@"Current balance \(-\)\s+08:45", december);
                string day = await app.Run("tap 02/12");
                Assert.Contains("In 1\n08:00\nOut 1\n12:00", day);
                Assert.Contains("Absence\n04:00", day);
                await app.Run("back");
                string november = await app.Run("tap NOV");
                Assert.Contains("list lstTimesheetEvents: 4 items", november);
                Assert.Matches(@"4\. 05/11 \| [^|]+ \| -00:45", november);
            }
        }

        [Fact]
        public async Task AnaExcusesAnAbsenceWithAnAttachmentAndAddsAPunch()
        {
            (WebApplication server, HostSession app, TimesheetData data) = await open(() => new RegularizeTimeSheet(""));
            await using (server)
            {
                string picture = Path.Combine(AppStartTests.newDataFolder(), "note.png");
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
                TimesheetEvent absence = data.Event(120202);
                Assert.Equal(("Medical leave", "excused", 1, "Doctor's note"), (absence.Name, absence.Status, absence.JustificationId, absence.Justification));
                Assert.NotEqual("", absence.AttachmentName);
                Assert.NotEmpty(Convert.FromBase64String(absence.Attachment));
                await app.Run("back");
                Assert.Contains("2. Medical leave | 04:00", await app.Run("back"));

                // A punch added on the 1st: the server asks for a reason, so an empty one is refused.
                await app.Run("back");
                await app.Run("tap 01 / December");
                await app.Run("tap btnIncluirMarcacao");
                await app.Run("type InputTimeField 18:10");
                await app.Run("tap Forgot to punch");
                string refused = await app.Run("tap Save");
                Assert.True(refused.Contains("-- alert"), refused);
                await app.Run("answer Ok");
                await app.Run("type JustifManual \"Clock was down\"");
                string saved = await app.Run("tap Save");
                Assert.Contains("Timesheet changes saved.", saved);
                TimesheetPunch punch = data.Day(1201).Punches.Find(p => p.Time == "18:10");
                Assert.Equal((true, 1, "Clock was down"), (punch.Manual, punch.Occurrence, punch.Remarks));
            }
        }
    }
}
