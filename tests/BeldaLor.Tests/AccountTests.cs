using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // J4 and J6: the second factor, the forced change of password, the privacy term after login.
    [Collection("App")]
    public class AccountTests
    {
        private static async Task<string> typeCode(HostSession pApp, string pCode)
        {
            string screen = null;
            for (int i = 0; i < 6; i++)
                screen = await pApp.Run("type Cod" + (i + 1) + " " + pCode[i]);
            return screen;
        }

        [Fact]
        public async Task DoraGivesTheCodeSentToHerAfterAWrongOne()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerUser dora = server.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "dora");
                await app.Run("type txtUser dora");
                await app.Run("type txtPassword dora123");
                Assert.Contains("Enter the code sent to you by e-mail.", await app.Run("tap btnLogin"));
                Assert.Equal(1, dora.FactorCodesSent);
                string wrong = (dora.FactorCode[0] == '9' ? '1' : '9') + dora.FactorCode.Substring(1);
                await typeCode(app, wrong);
                Assert.Contains("Authentication failed.", await app.Run("tap BtOk"));
                await app.Run("answer OK");
                await typeCode(app, dora.FactorCode);
                string screen = await AppStartTests.pastAlerts(app, await app.Run("tap BtOk"));
                Assert.StartsWith("== MessageBoard", screen);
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
                Assert.Contains("Change password", await app.Run("tap btnLogin"));
                await app.Run("type newPassword carla456");
                await app.Run("type newPasswordConfirmation carla465");
                Assert.Contains("-- alert:", await app.Run("tap OK"));
                await app.Run("answer OK");
                Assert.Equal("carla123", carla.Password);
                await app.Run("type newPasswordConfirmation carla456");
                string screen = await AppStartTests.pastAlerts(app, await app.Run("tap OK"));
                Assert.StartsWith("== MessageBoard", screen);
                Assert.Equal("carla456", carla.Password);
                Assert.False(carla.MustChangePassword);

                await app.Run("tap menu");
                Assert.StartsWith("== UserLogin", await app.Run("tap btnExit"));
                await app.Run("type txtUser carla");
                await app.Run("type txtPassword carla123");
                Assert.Contains("Invalid user name or password.", await app.Run("tap btnLogin"));
                await app.Run("answer OK");
                Assert.StartsWith("== MessageBoard", await AppStartTests.login(app, "carla", "carla456"));
            }
        }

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
                screen = await AppStartTests.pastAlerts(app, await app.Run("tap \"Accept and continue\""));
                Assert.StartsWith("== MessageBoard", screen);
                Assert.True(gil.PrivacyTermAccepted);

                await app.Run("tap menu");
                await app.Run("tap btnExit");
                screen = await AppStartTests.login(app, "gil", "gil123");
                Assert.StartsWith("== MessageBoard", screen);
                Assert.DoesNotContain("Privacy term", screen);
            }
        }
    }
}
