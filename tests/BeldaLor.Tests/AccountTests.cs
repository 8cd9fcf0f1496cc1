/*
 * Runs login-related flows against a fresh server in each test, started by
 * AppStartTests.startWithServer and disposed by await using when the test ends. Each step is a
 * text command sent to HostSession.Run, and the returned screen text is checked with Assert. The
 * ServerUser objects are taken from ServerHost.Data so the test can read the codes, passwords and
 * flags the server holds as the app changes them. The two helpers type a six-digit second-factor
 * code and wait out a toast, so the following steps see the screen without it.
 */
using System.Linq;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Single sign-on, the second factor, the forced change of password, a forgotten password,
    // the security questions, the privacy term after login.
    [Collection("App")]
    public class AccountTests
    {
        /// <summary>
        /// Types one character into each of the fields Cod1 to Cod6 and returns the screen after
        /// the last one; for "482913", Cod1 gets 4 and Cod6 gets 3. pCode needs at least six
        /// characters or the indexing throws, and characters past the sixth are ignored.
        /// </summary>
        private static async Task<string> typeCode(HostSession pApp, string pCode)
        {
            string screen = null;
            // The loop always runs six times, so the null starting value is never what is
            // returned.
            for (int i = 0; i < 6; i++)
                screen = await pApp.Run("type Cod" + (i + 1) + " " + pCode[i]);
            return screen;
        }

        // A toast goes by itself after a few seconds.
        private static async Task<string> toastGone(HostSession pApp, string pText)
        {
            string screen = pApp.Screen();
            // Polls at most 40 times, 250 ms apart, so it waits about 10 seconds at most. It
            // returns the last screen even if pText is still there and fails nothing itself, so an
            // assertion after the call has to catch a toast that stays.
            for (int i = 0; i < 40 && screen.Contains(pText); i++)
            {
                await Task.Delay(250);
                screen = pApp.Screen();
            }
            return screen;
        }

        [Fact]
        public async Task DoraGivesTheCodeSentToHerAfterAWrongOne()
        {
            // The tuple gives the running server, which await using disposes at the end, and the
            // app session already set up and activated against it.
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                // Find returns the server's own user object, so the counts and codes read from it
                // later are the values the login just changed.
                ServerUser dora = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "dora");
                await app.Run("type txtUser dora");
                await app.Run("type txtPassword dora123");
                Assert.Contains("Enter the code sent to you by e-mail.", await app.Run("tap btnLogin"));
                // The login itself sent exactly one code.
                Assert.Equal(1, dora.FactorCodesSent);
                // Changes only the first digit so the wrong code always differs from the real one:
                // "482913" becomes "982913", and "912345" becomes "112345", because swapping 9 for
                // 9 would give the right code back.
                string wrong = (dora.FactorCode[0] == '9' ? '1' : '9') + dora.FactorCode.Substring(1);
                await typeCode(app, wrong);
                Assert.Contains("Authentication failed.", await app.Run("tap BtOk"));
                // The failure alert has to be answered before the code fields take input again.
                await app.Run("answer OK");
                // The code first sent still works after a wrong attempt; the test asks for no new
                // one.
                await typeCode(app, dora.FactorCode);
                string screen = await AppStartTests.pastAlerts(app, await app.Run("tap BtOk"));
                Assert.StartsWith("== MessageBoard", screen);
                // The menu names the signed-in user, which shows the login ended as Dora.
                Assert.Contains("Dora", await app.Run("tap menu"));
            }
        }

        [Fact]
        public async Task CarlaMustChangeHerPasswordAndTheNextLoginNeedsTheNewOne()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerUser carla = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "carla");
                await app.Run("type txtUser carla");
                await app.Run("type txtPassword carla123");
                // Carla's MustChangePassword flag sends her to Change password instead of the home
                // page.
                Assert.Contains("Change password", await app.Run("tap btnLogin"));
                await app.Run("type newPassword carla456");
                // The confirmation has two digits swapped ("465" against "456"), so the change has
                // to be refused with an alert and the server password left as "carla123".
                await app.Run("type newPasswordConfirmation carla465");
                Assert.Contains("-- alert:", await app.Run("tap OK"));
                await app.Run("answer OK");
                Assert.Equal("carla123", carla.Password);
                // Only the confirmation is typed again; newPassword still holds "carla456" from
                // before.
                await app.Run("type newPasswordConfirmation carla456");
                string screen = await AppStartTests.pastAlerts(app, await app.Run("tap OK"));
                Assert.StartsWith("== MessageBoard", screen);
                Assert.Equal("carla456", carla.Password);
                // A successful change both stores the new password and clears the flag, so the
                // next login skips this screen.
                Assert.False(carla.MustChangePassword);

                await app.Run("tap menu");
                // The exit entry in the menu logs out and goes back to UserLogin.
                Assert.StartsWith("== UserLogin", await app.Run("tap btnExit"));
                await app.Run("type txtUser carla");
                await app.Run("type txtPassword carla123");
                // The old password is now refused by the server.
                Assert.Contains("Invalid user name or password.", await app.Run("tap btnLogin"));
                await app.Run("answer OK");
                Assert.StartsWith("== MessageBoard", await AppStartTests.login(app, "carla", "carla456"));
            }
        }

        /// <summary>
        /// The first login stops on the privacy term, and acceptance is kept on the server so a
        /// second login goes straight home.
        /// </summary>
        [Fact]
        public async Task GilAcceptsThePrivacyTermOnceAndItIsNotShownAgain()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerUser gil = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "gil");
                string screen = await AppStartTests.login(app, "gil", "gil123");
                Assert.Contains("Privacy term", screen);
                Assert.False(gil.PrivacyTermAccepted);
                // The button label is quoted because it contains spaces.
                screen = await AppStartTests.pastAlerts(app, await app.Run("tap \"Accept and continue\""));
                Assert.StartsWith("== MessageBoard", screen);
                // Accepting is stored on the server user, which is what keeps the term from coming
                // back.
                Assert.True(gil.PrivacyTermAccepted);

                await app.Run("tap menu");
                await app.Run("tap btnExit");
                screen = await AppStartTests.login(app, "gil", "gil123");
                Assert.StartsWith("== MessageBoard", screen);
                Assert.DoesNotContain("Privacy term", screen);
            }
        }

        [Fact]
        public async Task WithSingleSignOnAnaSignsInOnTheCompanyPageAfterAWrongPassword()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                // The company switches to SAML: the phone sees it when it is set up again.
                server.Services.GetRequiredService<ServerHost>().Data.AuthMode = 1;
                // Running the server setup again makes the app fetch the company's new sign-on
                // mode.
                await app.Run("tap btConfigServer2");
                await app.Run("tap btnNextStep");
                string screen = await AppStartTests.activate(server, app);
                // In SAML mode the login page has no user name field; the credentials are asked
                // for on the company page.
                Assert.DoesNotContain("txtUser", screen);
                await app.Run("tap btnLogin");
                // The single sign-on page comes up after a delay, so the test waits for its Sign
                // in button before typing.
                Assert.StartsWith("== SsoLogins", await AppStartTests.waitFor(app, "[Sign in]"));
                await app.Run("type username ana");
                await app.Run("type password ana321");
                // A wrong password leaves the user on the company page with an error.
                Assert.Contains("Invalid user name or password.", await app.Run("tap \"Sign in\""));
                // Both fields are typed again before the second try.
                await app.Run("type username ana");
                await app.Run("type password ana123");
                screen = await AppStartTests.pastAlerts(app, await app.Run("tap \"Sign in\""));
                Assert.StartsWith("== MessageBoard", screen);
                Assert.Contains("Hello, Ana!", await app.Run("tap menu"));
            }
        }

        [Fact]
        public async Task DoraForgetsHerPasswordAndLogsInWithTheOneMailedToHer()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerUser dora = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "dora");
                // With her second factors cleared, the login with the mailed password is expected
                // to go straight to Change password, with no e-mail code step as in the first
                // test.
                dora.AuthFactors.Clear();
                await app.Run("type txtUser dora");
                // The user name has to be filled in first, since recovery is for the user already
                // typed.
                Assert.Contains("Password recovery", await app.Run("tap btnForgotPassword"));
                await app.Run("type entry dora@example.org");
                // The address differs from hers only in the domain, and nothing is changed on the
                // server.
                Assert.Contains("The e-mail address does not match the user's.", await app.Run("tap OK"));
                await app.Run("answer OK");
                Assert.Equal("dora123", dora.Password);
                await app.Run("tap btnForgotPassword");
                await app.Run("type entry dora@example.com");
                Assert.Contains("A temporary password was sent to dora@example.com.", await app.Run("tap OK"));
                // Waits until the toast is gone before the login fields are used.
                await toastGone(app, "A temporary password");
                // The server replaced her password with a temporary one; the test reads it back to
                // type it.
                Assert.NotEqual("dora123", dora.Password);

                await app.Run("type txtPassword " + dora.Password);
                // Logging in with the temporary password forces a change of password.
                Assert.Contains("Change password", await app.Run("tap btnLogin"));
                await app.Run("type newPassword dora456");
                await app.Run("type newPasswordConfirmation dora456");
                Assert.StartsWith("== MessageBoard", await AppStartTests.pastAlerts(app, await app.Run("tap OK")));
                Assert.Equal("dora456", dora.Password);
            }
        }

        [Fact]
        public async Task EvaSetsUpHerSecurityQuestionsAndLaterResetsHerPasswordWithThem()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerUser eva = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "eva");
                string screen = await AppStartTests.login(app, "eva", "eva123");
                // The home page reminds a user who has no security answers yet.
                Assert.Contains("You have not set up your security questions yet.", screen);
                screen = await app.Run("tap \"Set up questions\"");
                Assert.Contains("2. Security question 2 | Choose a question", screen);
                // Opens the picker for the first question; tapping row 2 there picks the city
                // question.
                await app.Run("tap \"1.(tap)\"");
                Assert.Contains("In which city were you born?", await app.Run("tap 2"));
                // The picker for the second question leaves out the question already chosen for
                // the first.
                Assert.DoesNotContain("In which city were you born?", await app.Run("tap \"2.(tap)\""));
                // With the city question left out, row 2 of this list is the football team
                // question.
                screen = await app.Run("tap 2");
                Assert.Contains("2. Security question 2 | What is your favourite football team?", screen);
                await app.Run("type 1.editor Recife");
                // The finish button stays disabled until every question has an answer.
                Assert.Contains("it is disabled", await app.Run("tap btFinalizar"));
                await app.Run("type 2.editor Sport");
                Assert.Contains("Security questions saved.", await app.Run("tap btFinalizar"));
                await toastGone(app, "Security questions saved.");
                // The answers are stored as question id and answer pairs, here ids 2 and 3, in the
                // order the questions were set.
                Assert.Equal(new[] { (2, "Recife"), (3, "Sport") }, eva.SecurityAnswers.Select(a => (a.QuestionId, a.Answer)));

                Assert.StartsWith("== MessageBoard", await app.Run("back"));
                await app.Run("tap menu");
                Assert.StartsWith("== UserLogin", await app.Run("tap btnExit"));
                await app.Run("type txtUser eva");
                await app.Run("tap btnForgotPassword");
                await app.Run("type 1.editor recife");
                await app.Run("type 2.editor Santos");
                // One wrong answer fails the whole check, and the password is left unchanged.
                Assert.Contains("The answers are wrong.", await app.Run("tap BtProsseguir"));
                await app.Run("answer OK");
                Assert.Equal("eva123", eva.Password);

                await app.Run("tap btnForgotPassword");
                // "recife" in lower case is accepted against the stored "Recife" on this second
                // try, so this answer is not compared case by case.
                await app.Run("type 1.editor recife");
                await app.Run("type 2.editor Sport");
                // Right answers lead to Change password instead of mailing a temporary password.
                await app.Run("tap BtProsseguir");
                await app.Run("type newPassword eva456");
                await app.Run("type newPasswordConfirmation eva456");
                screen = await AppStartTests.pastAlerts(app, await app.Run("tap OK"));
                Assert.StartsWith("== MessageBoard", screen);
                // The reminder is gone because the answers saved earlier are still on the server.
                Assert.DoesNotContain("You have not set up your security questions yet.", screen);
                Assert.Equal("eva456", eva.Password);
            }
        }
    }
}
