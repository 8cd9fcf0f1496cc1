/*
 * Logs two users in through the login page against a started server and checks the menu built from
 * their work areas. The first test covers the fingerprint offer on a first login, an employee's
 * category list, and the push id the server keeps while the user is logged in and drops on exit.
 * The second test covers a refused password, which registers no push id, and the extra tab a
 * manager gets.
 */
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Log in, the main menu built from the user's work areas, log out.
    [Collection("App")]
    public class LoginTests
    {
        [Fact]
        public async Task AnaLogsInOpensHerMenuAndACategoryThenLogsOut()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                // The server-side user record is held so its push ids can be checked as the app
                // logs in and out.
                ServerUser ana = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "ana");
                await app.Run("type txtUser ana");
                await app.Run("type txtPassword ana123");
                // The first login on this phone offers the fingerprint.
                Assert.Contains("log in with your fingerprint next time?", await app.Run("tap btnLogin"));
                // Cancel declines the fingerprint offer and lands on the message board.
                string screen = await app.Run("answer Cancel");
                Assert.StartsWith("== MessageBoard", screen);
                // The phone's push id is registered for her.
                Assert.Single(ana.PushIds);

                string menu = await app.Run("tap menu");
                Assert.Contains("Hello, Ana!", menu);
                Assert.Contains("EMPLOYEE", menu);
                // Each category is matched between "| " and " |", so it must fill a whole cell
                // rather than be part of a longer name.
                foreach (string category in new[] { "Workflow", "Pending requests", "Payments", "Time and attendance", "Vacations", "Reports", "Documents", "Org chart", "Settings" })
                    Assert.Contains("| " + category + " |", menu);

                // A category of several objects lists them behind the menu, which back closes.
                await app.Run("tap \"Time and attendance\"");
                // The tap's own screen is still the menu; the object list is only seen once back
                // closes it.
                string list = await app.Run("back");
                Assert.StartsWith("== WorkAreaObjectsList \"Time and attendance\"", list);
                Assert.Contains("1. Timesheet", list);
                Assert.Contains("2. Virtual time clock", list);
                // An employee gets no "Your team" tab; the manager test below finds it.
                Assert.DoesNotContain("Your team", list);

                Assert.StartsWith("== MessageBoard", await app.Run("back"));
                await app.Run("tap menu");
                Assert.StartsWith("== UserLogin", await app.Run("tap btnExit"));
                Assert.Empty(ana.PushIds);
            }
        }

        [Fact]
        public async Task AWrongPasswordShowsTheServersMessageAndTheManagerSeesHisTeamsObjects()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerUser bruno = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "bruno");
                await app.Run("type txtUser bruno");
                await app.Run("type txtPassword bruno12");
                // A refused login stays on the login page and shows the server's message.
                string screen = await app.Run("tap btnLogin");
                Assert.StartsWith("== UserLogin", screen);
                Assert.Contains("Invalid user name or password.", screen);
                Assert.Empty(bruno.PushIds);

                // OK dismisses the message before the correct password is tried.
                await app.Run("answer OK");
                await AppStartTests.login(app, "bruno", "bruno123");
                Assert.Contains("MANAGER", await app.Run("tap menu"));
                await app.Run("tap \"Time and attendance\"");
                Assert.Contains("2. Virtual time clock", await app.Run("back"));
                // The manager work area's objects, in the category's other tab.
                string team = await app.Run("tap \"Your team\"");
                Assert.Contains("2. Approve timesheet", team);
                Assert.Contains("4. Manual entry approval", team);
                await app.Run("back");
                await app.Run("tap menu");
                Assert.StartsWith("== UserLogin", await app.Run("tap btnExit"));
            }
        }
    }
}
