using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelneRix.Database.Models;
using PelneRix.Database.SqLite;
using PelneRix.RemoteComponents.VirtualClockInClockOut;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // Kiosk mode, a shared device on which employees punch.
    [Collection("App")]
    public class KioskModeTests
    {
        // The kiosk's account switches the phone to kiosk mode in the settings; the kiosk then asks for
        // its account and device, and shows the server's time once it is online.
        private static async Task<string> startKiosk(HostSession pApp)
        {
            await AppStartTests.login(pApp, "kiosk", "kiosk123");
            await AppStartTests.openFromMenu(pApp, "Settings");
            Assert.Contains("kiosk mode", await pApp.Run("tap btnKioskMode"));
            Assert.Contains("Please enter the password.", await pApp.Run("answer Continue"));
            await pApp.Run("answer OK");
            await pApp.Run("tap Setup");
            await pApp.Run("type \"Device ID\" 21");
            await pApp.Run("type usuário kiosk");
            await pApp.Run("type Password kiosk123");
            string screen = await pApp.Run("tap Connect");
            for (int i = 0; i < 40 && !Regex.IsMatch(screen, @"\n\d\d:\d\d\n"); i++)
            {
                await Task.Delay(250);
                screen = pApp.Screen();
            }
            return screen;
        }

        private static async Task<string> punch(HostSession pApp, string pUser, string pPassword)
        {
            await pApp.Run("tap \"VIRTUAL TIME CLOCK\"");
            await pApp.Run("type txtUser " + pUser);
            await pApp.Run("type txtPassword " + pPassword);
            return await pApp.Run("tap Continue");
        }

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
                    Assert.StartsWith("== KioskMode", await startKiosk(app));
                    // A wrong password is refused and nothing is kept; ana's login punches.
                    Assert.Contains("Punch refused: invalid user name or password.", await punch(app, "bruno", "bruno"));
                    Assert.Equal(kept, clock.Punches.Count);
                    await app.Run("answer OK");
                    Assert.Contains("Punch registered at", await punch(app, "ana", "ana123"));
                    ServerPunch last = clock.Punches.Last();
                    Assert.Equal((kept + 1, 101, -23.5616, "kiosk"), (clock.Punches.Count, last.EmployeeId, last.Latitude, last.Origin));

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

        [Fact]
        public async Task OfflineTheKioskKeepsThePunchAndSendsItWhenTheServerIsBack()
        {
            var (server, app) = await AppStartTests.startWithServer();
            string url = server.Urls.First();
            DeviceStandIn.Location = new Location(-23.5616, -46.6561);
            try
            {
                Assert.StartsWith("== KioskMode", await startKiosk(app));
                await server.StopAsync();
                await server.DisposeAsync();
                // The first punch finds the server gone; the next is kept on the phone.
                Assert.Contains("Erro de conexão", await punch(app, "ana", "ana123"));
                await app.Run("answer OK");
                Assert.Contains("saved on this device", await punch(app, "ana", "ana123"));
                Assert.Single(await new TimesheetEntrySqLite(App.database).getAll());
                // Its password is not in the database file.
                Assert.Null(await App.database.connection.ExecuteScalarAsync<string>("select userPassword from TimesheetEntries"));

                // The server is back: the kiosk logs in again within its 10 seconds and sends the punch.
                server = ServerHost.Build(new[] { "--Logging:LogLevel:Default=Warning" }, ServerHost.DefaultDataPath);
                server.Urls.Add(url);
                await server.StartAsync();
                ServerVirtualClock clock = server.Services.GetRequiredService<ServerHost>().Data.VirtualClock;
                for (int i = 0; i < 80 && !clock.Punches.Any(p => p.Origin == "offline"); i++)
                    await Task.Delay(250);
                ServerPunch sent = clock.Punches.Last();
                Assert.Equal((101, -23.5616, "offline"), (sent.EmployeeId, sent.Latitude, sent.Origin));
                Assert.Empty(await new TimesheetEntrySqLite(App.database).getAll());
                await AppStartTests.waitFor(app, "== KioskMode");
                await app.Run("tap Setup"); // the kiosk's timers stop with its page
            }
            finally
            {
                DeviceStandIn.Location = null;
                await server.DisposeAsync();
            }
        }

        // A queued punch the server refuses (a password mistyped while offline) stays on the phone,
        // and the send stops instead of offering the same batch again and again.
        [Fact]
        public async Task AnOfflinePunchTheServerRefusesIsKeptAndTheSendStops()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                await AppStartTests.login(app, "ana", "ana123");
                var storage = new TimesheetEntrySqLite(App.database);
                await storage.insert(new TimesheetEntryModel { deviceId = 21, userName = "ana", userPassword = "ana12", entryDateTime = DateTime.Now, badge = "", picture = new byte[0] });
                Task<bool> send = new OfflineClockInOutHandler(App.client, App.database).sendEntrys(false, false);
                Assert.Same(send, await Task.WhenAny(send, Task.Delay(15000)));
                Assert.False(await send);
                Assert.Equal("ana12", Assert.Single(await storage.getAll()).userPassword);
            }
        }
    }
}
