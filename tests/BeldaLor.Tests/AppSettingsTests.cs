using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // The app's settings (the Settings menu entry).
    [Collection("App")]
    public class AppSettingsTests
    {
        [Fact]
        public async Task SettingsShowTheVersionAndKeepTheTeamMenusSwitch()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                await AppStartTests.login(app, "ana", "ana123");
                string screen = await AppStartTests.openFromMenu(app, "Settings");
                Assert.StartsWith("== AppSettings", screen);
                // The about button names the app's own version; ana may not switch the phone to kiosk mode.
                Assert.Contains("[1.0.0.0] (btnAbout)", screen);
                Assert.DoesNotContain("btnKioskMode", screen);
                Assert.Contains("switch swtTeamMenusByDefault: off", screen);
                Assert.Contains("switch swtTeamMenusByDefault: on", await app.Run("toggle swtTeamMenusByDefault"));

                // Opened again, the settings show the switch as it was left.
                await app.Run("back");
                Assert.Contains("switch swtTeamMenusByDefault: on", await AppStartTests.openFromMenu(app, "Settings"));
                Assert.True(Preferences.Get("teamMenusByDefault", false));
            }
        }
    }
}
