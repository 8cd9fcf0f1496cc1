using System;
using System.IO;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Xamarin.Forms keeps its state in statics: the app's tests run one at a time.
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection { }

    // The app as a user starts it: the host stands in for the phone, the server stand-in for the HR server.
    [Collection("App")]
    public class AppStartTests
    {
        internal static string newDataFolder() => Directory.CreateTempSubdirectory("beldalor-").FullName;

        internal static async Task<(WebApplication server, HostSession app)> startWithServer()
        {
            // As a new app process does, with no work areas of an earlier user in App's statics.
            App.clearEmployeeWorkarea();
            WebApplication server = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            HostSession app = HostMain.Start(newDataFolder(), null, url + "/api/");
            await app.Run("tap Enter");
            await app.Run("tap btnManuallySetup");
            await app.Run("type https://hr.example.com " + url);
            await app.Run("tap Next");
            await activate(server, app);
            return (server, app);
        }

        // The screen once it shows pText: some screens come up after a short delay the app starts itself.
        internal static async Task<string> waitFor(HostSession app, string pText)
        {
            string screen = app.Screen();
            for (int i = 0; i < 40 && !screen.Contains(pText); i++)
            {
                await Task.Delay(250);
                screen = app.Screen();
            }
            return screen;
        }

        // Past what the app shows on the way (the fingerprint offer, a rating request...), up to a permission asked.
        internal static async Task<string> pastAlerts(HostSession app, string screen)
        {
            while (screen.Contains("-- alert:") && !screen.Contains("[Allow]"))
                screen = await app.Run(screen.Contains("[Cancel]") ? "answer Cancel" : "answer OK");
            return screen;
        }

        // After a job's toast, the app asks once for a rating of itself (a popup that comes after a delay).
        internal static async Task<string> askRatingLater(HostSession app)
        {
            await waitFor(app, "Ask me later");
            return await app.Run("tap \"Ask me later\"");
        }

        // pUser logs in on UserLogin, as a user does, and reaches the home page.
        internal static async Task<string> login(HostSession app, string pUser, string pPassword)
        {
            await app.Run("type txtUser " + pUser);
            await app.Run("type txtPassword " + pPassword);
            return await pastAlerts(app, await app.Run("tap btnLogin"));
        }

        // Opens a menu category and, where it holds several objects, pObject in its list.
        internal static async Task<string> openFromMenu(HostSession app, string pCategory, string pObject = null)
        {
            await app.Run("tap menu");
            string screen = await app.Run("tap \"" + pCategory + "\"");
            if (screen.StartsWith("== MainMenu"))
                screen = await app.Run("back");
            return pObject == null ? screen : await app.Run("tap \"" + pObject + "\"");
        }

        // A new phone gives the server's activation password, then a name for itself.
        internal static async Task<string> activate(WebApplication server, HostSession app)
        {
            await waitFor(app, "txtPassword");
            await app.Run("type txtPassword " + server.Services.GetRequiredService<ServerHost>().Data.ActivationPassword);
            await app.Run("tap Continue");
            await waitFor(app, "txtDeviceName");
            await app.Run("type txtDeviceName \"Ana's phone\"");
            return await app.Run("tap Continue");
        }

        [Fact]
        public async Task OnAnEmptyPhoneTheIntroductionLeadsToTheServerSetup()
        {
            string data = newDataFolder();
            HostSession app = HostMain.Start(data);
            Assert.StartsWith("== AppIntroduction", app.Screen());
            Assert.StartsWith("== ServerConfig", await app.Run("tap Enter"));
            await app.Run("quit");
            // Started again: the introduction was seen and no address is kept.
            Assert.StartsWith("== ServerConfig", HostMain.Start(data).Screen());
        }

        [Fact]
        public async Task TheServerAddressIsCheckedThenKeptAndTheLoginFollows()
        {
            WebApplication server = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            await using (server)
            {
                HostSession app = HostMain.Start(newDataFolder(), null, url + "/api/");
                await app.Run("tap Enter");
                await app.Run("tap btnManuallySetup");
                // No address: the alias lookup (the licensed web services) refuses, and the app says so.
                Assert.Contains("Invalid HR portal address", await app.Run("tap Next"));
                await app.Run("answer OK");
                await app.Run("type https://hr.example.com " + url);
                await app.Run("tap Next");
                Assert.StartsWith("== UserLogin", await activate(server, app));
                Assert.Equal(url, app.App.Properties["dispatcherBaseUrl"]);
            }
        }
    }
}
