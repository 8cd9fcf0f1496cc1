/*
 * Drives the app through a started server and host session over the home message board: reading
 * and confirming a notice, hiding the hours-bank portlet from the board settings, and opening the
 * chatbot. Each test starts its own server, logs in and sends text commands to the session. It
 * then checks both the rendered screen text and the server's in-memory data, so an assertion can
 * hold against either side. Being in the xUnit "App" collection keeps these tests from running in
 * parallel with the others in that collection, which matters where a test reads process-wide state
 * such as App.client or DependencyService.
 */
using System.Linq;
using System.Threading.Tasks;
using BeldaLor.PlatformServices;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace BeldaLor.Tests
{
    // The home message board, its portlets and settings, the chatbot.
    [Collection("App")]
    public class MessageBoardTests
    {
        [Fact]
        public async Task AnaReadsTheNoticesConfirmsOneAndTheServerKeepsIt()
        {
            // The await using below disposes the server asynchronously, so each test ends with its
            // own host stopped.
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerData data = server.Services.GetRequiredService<ServerHost>().Data;
                // Taken before login, so the later ReadBy check reads the server's own object
                // after the confirmation has reached it.
                ServerNotice expenses = data.MessageBoard.Notices.Find(n => n.Id == 1);
                string board = await AppStartTests.login(app, "ana", "ana123");
                Assert.StartsWith("== MessageBoard", board);
                // Four rows, and the loop below finds every server notice's title, so the list
                // matches the server's data in both count and content.
                Assert.Contains("list lstMessageBoard: 4 items", board);
                // Unread notices that ask for a receipt carry a star.
                Assert.Contains("1. \uF005 | New expense policy", board);
                foreach (ServerNotice each in data.MessageBoard.Notices)
                    Assert.Contains(each.Title, board);
                // Her hours bank, the newest month of her time sheet (TimesheetMobile).
                Assert.Contains("08:45", board);
                Assert.Contains("DECEMBER / 2026", board);

                // The year-end party asks for no receipt: the swipe does not open.
                Assert.DoesNotContain("Confirm reading", await app.Run("swipe lstMessageBoard 2"));
                // Swiping the first row, the expense notice, reveals the confirm action; after the
                // tap, ReadBy must hold exactly the single value 1.
                Assert.Contains("Confirm reading", await app.Run("swipe lstMessageBoard 1"));
                await app.Run("tap \"Confirm reading\"");
                Assert.Equal(new[] { 1 }, expenses.ReadBy);
                Assert.Contains("Reading confirmed.", await AppStartTests.waitFor(app, "Reading confirmed."));
                await AppStartTests.askRatingLater(app);

                // The third row opens its body in a popup; closing it must land back on the board
                // and not on some other page.
                string notice = await app.Run("pick lstMessageBoard 3");
                Assert.StartsWith("== Popup", notice);
                Assert.Contains("The car park is closed on Saturday for maintenance.", notice);
                Assert.StartsWith("== MessageBoard", await app.Run("tap btnClose"));

                // Next time the notice shows as read.
                await app.Run("tap menu");
                await app.Run("tap btnExit");
                // Logging out and in again reloads the board from the server, so the first row
                // losing its glyph shows the read state was stored there, while the third row,
                // never confirmed, keeps it.
                board = await AppStartTests.login(app, "ana", "ana123");
                Assert.Contains("1. New expense policy", board);
                Assert.Contains("3. \uF005 | Building maintenance", board);
            }
        }

        [Fact]
        public async Task AnaHidesTheHoursBankFromTheSettingsAndTheHomeFollows()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                Assert.Contains("DECEMBER / 2026", await AppStartTests.login(app, "ana", "ana123"));
                await AppStartTests.openFromMenu(app, "Settings");
                // The settings open with the hours bank on, the list view off and signatures on;
                // only the first one is toggled.
                string settings = await app.Run("tap btnMessageBoardSettings");
                Assert.Contains("switch ToogleExibirCompTime: on", settings);
                Assert.Contains("switch ToogleExibirComoLista: off", settings);
                Assert.Contains("switch ToogleExibirSignatures: on", settings);
                Assert.Contains("switch ToogleExibirCompTime: off", await app.Run("toggle ToogleExibirCompTime"));
                Assert.StartsWith("== AppSettings", await app.Run("back"));
                // The second back leaves the settings, and the rebuilt board drops the time-sheet
                // month and shows the time clock tile in its place.
                string board = await app.Run("back");
                Assert.StartsWith("== MessageBoard", board);
                Assert.DoesNotContain("DECEMBER / 2026", board);
                Assert.Contains("Virtual time clock", board);

                // Toggling again brings the time-sheet month back, so hiding the portlet is not a
                // one-way change.
                await AppStartTests.openFromMenu(app, "Settings");
                await app.Run("tap btnMessageBoardSettings");
                await app.Run("toggle ToogleExibirCompTime");
                await app.Run("back");
                Assert.Contains("DECEMBER / 2026", await app.Run("back"));
            }
        }

        [Fact]
        public async Task AnaOpensTheChatbotWithHerSession()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerUser ana = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "ana");
                Assert.Contains("[iconChatBot]", await AppStartTests.login(app, "ana", "ana123"));
                string chat = await app.Run("tap iconChatBot");
                Assert.StartsWith("== ChatBotMain", chat);
                // Built from the server's first bound address, so the expected page matches
                // whatever port the test server got.
                string page = server.Urls.First() + "/mainMobileChatBot.html";
                Assert.Contains("web WebViewChatBot: " + page + "\n  | Company assistant\n  | Hello, Ana Paula Souza.", chat);
                IWebViewCookiesService cookies = DependencyService.Get<IWebViewCookiesService>();
                // Checked first: without it, the equality below could pass with both sides empty.
                Assert.False(string.IsNullOrEmpty(App.client.dispatcherSessionId));
                // The web view's cookies for that page must carry the client's session id and, as
                // text, the user's numeric id.
                Assert.Equal(App.client.dispatcherSessionId, cookies.getCookieValue(page, "SessionID").Value);
                Assert.Equal(ana.IdUser.ToString(), cookies.getCookieValue(page, "userId").Value);
                Assert.StartsWith("== MessageBoard", await app.Run("back"));
            }
        }
    }
}
