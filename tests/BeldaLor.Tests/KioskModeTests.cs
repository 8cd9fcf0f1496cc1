using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // J12: kiosk mode, a shared device on which employees punch.
    [Collection("App")]
    public class KioskModeTests
    {
        [Fact]
        public async Task TheKioskPunchesAnEmployeeByLoginAndIsLeftOnlyWithItsPassword()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerVirtualClock clock = server.Services.GetRequiredService<ServerHost>().Data.VirtualClock;
                int kept = clock.Punches.Count;
                DeviceStandIn.Location = new Location(-23.5616, -46.6561);
                try
                {
                    // The kiosk's account may switch the phone to kiosk mode; the kiosk asks for its account and device.
                    await AppStartTests.login(app, "kiosk", "kiosk123");
                    await AppStartTests.openFromMenu(app, "Settings");
                    Assert.Contains("kiosk mode", await app.Run("tap btnKioskMode"));
                    Assert.Contains("Please enter the password.", await app.Run("answer Continue"));
                    await app.Run("answer OK");
                    await app.Run("tap Setup");
                    await app.Run("type \"Device ID\" 21");
                    await app.Run("type usuário kiosk");
                    await app.Run("type Password kiosk123");
                    string screen = await app.Run("tap Connect");
                    for (int i = 0; i < 40 && !Regex.IsMatch(screen, @"\n\d\d:\d\d\n"); i++)
                    {
                        await Task.Delay(250);
                        screen = app.Screen();
                    }
                    Assert.StartsWith("== KioskMode", screen);

                    // A wrong password is refused and nothing is kept; ana's login punches.
                    await app.Run("tap \"VIRTUAL TIME CLOCK\"");
                    await app.Run("type txtUser bruno");
                    await app.Run("type txtPassword bruno");
                    Assert.Contains("Punch refused: invalid user name or password.", await app.Run("tap Continue"));
                    Assert.Equal(kept, clock.Punches.Count);
                    await app.Run("answer OK");
                    await app.Run("tap \"VIRTUAL TIME CLOCK\"");
                    await app.Run("type txtUser ana");
                    await app.Run("type txtPassword ana123");
                    Assert.Contains("Punch registered at", await app.Run("tap Continue"));
                    ServerPunch punch = clock.Punches.Last();
                    Assert.Equal((kept + 1, 101, -23.5616, "kiosk"), (clock.Punches.Count, punch.EmployeeId, punch.Latitude, punch.Origin));

                    // Leaving kiosk mode asks for the kiosk account's password.
                    await AppStartTests.waitFor(app, "== KioskMode");
                    await app.Run("tap Setup");
                    await app.Run("tap Btn_ExitKioskMode");
                    await app.Run("type txtPassword kiosk");
                    Assert.Contains("Invalid password.", await app.Run("tap Continue"));
                    await app.Run("answer OK");
                    await app.Run("tap Btn_ExitKioskMode");
                    await app.Run("type txtPassword kiosk123");
                    Assert.StartsWith("== UserLogin", await app.Run("tap Continue"));
                    Assert.Equal(false, app.App.Properties["KioskModeActivate"]);
                }
                finally
                {
                    DeviceStandIn.Location = null;
                }
            }
        }
    }
}
