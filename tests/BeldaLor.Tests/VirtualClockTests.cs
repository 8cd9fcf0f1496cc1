using System.Linq;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // Clock in and out on the virtual time clock, inside the perimeter of a permitted area, and offline.
    [Collection("App")]
    public class VirtualClockTests
    {
        // The phone asks for the location once (the permission is kept while the tests run).
        private static async Task<string> allowLocation(HostSession app, string screen)
            => screen.Contains("[Allow]") ? await app.Run("answer Allow") : screen;

        [Fact]
        public async Task AnaClocksInInsideTheHeadOfficeAndIsRefusedFarFromIt()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerVirtualClock clock = server.Services.GetRequiredService<ServerHost>().Data.VirtualClock;
                int kept = clock.Punches.Count;
                // 40 m from the head office, inside its 200 m perimeter.
                DeviceStandIn.Location = new Location(-23.5616, -46.6561);
                Assert.StartsWith("== MessageBoard", await AppStartTests.login(app, "ana", "ana123"));

                string screen = await allowLocation(app, await AppStartTests.openFromMenu(app, "Time and attendance", "Virtual time clock"));
                Assert.StartsWith("== VirtualPunchInPunchOutPage", screen);
                Assert.Contains("list lstLastRecords: 2 items", screen);

                Assert.Contains("Punch registered at", await app.Run("tap btnDoPunch"));
                ServerPunch punch = clock.Punches.Last();
                Assert.Equal((kept + 1, 101, -23.5616, "mobile"), (clock.Punches.Count, punch.EmployeeId, punch.Latitude, punch.Origin));

                // The confirmation stays up its 3 seconds; then the app asks for a rating, and the list is back.
                Assert.StartsWith("== WorkAreaObjectsList", await AppStartTests.askRatingLater(app));
                // The clock's last entries show the punch first.
                screen = await app.Run("tap \"Virtual time clock\"");
                Assert.Contains("list lstLastRecords: 3 items", screen);
                Assert.Matches(@"1\. \S+ \| " + punch.When.ToString("HH:mm"), screen);

                // 2.6 km away the server refuses the punch and keeps nothing.
                await app.Run("back");
                DeviceStandIn.Location = new Location(-23.5800, -46.6400);
                await app.Run("tap \"Virtual time clock\"");
                screen = await app.Run("tap btnDoPunch");
                Assert.Contains("Punch refused: you are 2625 m from Head office, outside its 200 m perimeter.", screen);
                Assert.Equal(kept + 1, clock.Punches.Count);
                DeviceStandIn.Location = null;
            }
        }

        [Fact]
        public async Task WithoutANetworkAnaPunchesOnThePhoneAndThePunchIsSentAfterHerNextLogin()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerVirtualClock clock = server.Services.GetRequiredService<ServerHost>().Data.VirtualClock;
                int kept = clock.Punches.Count;
                DeviceStandIn.Location = new Location(-23.5616, -46.6561);
                try
                {
                    // Only the phone's last user may punch offline: ana logs in once, then out.
                    await AppStartTests.login(app, "ana", "ana123");
                    await app.Run("tap menu");
                    await app.Run("tap btnExit");

                    Assert.Contains("[Offline clock in/out] (btnLogin)", await app.Run("network off"));
                    await app.Run("type txtUser ana");
                    await app.Run("type txtPassword ana123");
                    Assert.Contains("Your device is offline.", await app.Run("tap btnLogin"));
                    Assert.StartsWith("== VirtualPunchInPunchOutPage", await allowLocation(app, await app.Run("answer \"Clock in/out\"")));
                    Assert.Contains("saved on this device and will be sent when you are online", await app.Run("tap btnDoPunch"));
                    Assert.Equal(kept, clock.Punches.Count);

                    // Back online, her next login sends it.
                    await AppStartTests.waitFor(app, "== UserLogin");
                    Assert.Contains("[Log in] (btnLogin)", await app.Run("network on"));
                    await AppStartTests.login(app, "ana", "ana123");
                    Assert.Contains("Offline clock-ins/outs were sent.", await AppStartTests.waitFor(app, "Offline clock-ins/outs were sent."));
                    ServerPunch punch = clock.Punches.Last();
                    Assert.Equal((kept + 1, 101, -23.5616, "offline"), (clock.Punches.Count, punch.EmployeeId, punch.Latitude, punch.Origin));
                    // The toast goes (its delayed close must not reach the next test's app) and the home page is back.
                    Assert.StartsWith("== MessageBoard", await AppStartTests.waitFor(app, "== MessageBoard"));
                }
                finally
                {
                    DeviceStandIn.Online = true;
                    DeviceStandIn.Location = null;
                }
            }
        }
    }
}
