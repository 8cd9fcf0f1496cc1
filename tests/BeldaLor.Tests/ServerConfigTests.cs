/*
 * Tests the app's first-run server setup against a server from ServerHost.Start. The address is
 * entered by hand or scanned from a generated QR code, and activation then runs through
 * AppStartTests.activate. Each test starts the app in a fresh data folder from newDataFolder, so
 * no earlier settings leak in, and checks the outcome in app.App.Properties. One test restarts the
 * app on the same folder to show the settings persist and are wiped by the clear action. Another
 * switches the server to multi-tenancy, so the app must ask for a tenant name.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace BeldaLor.Tests
{
    // The server address, the activation password, the device name and the tenant, by hand or by QR code.
    [Collection("App")]
    public class ServerConfigTests
    {
        [Fact]
        public async Task TheActivationIsCheckedKeptOverARestartAndClearedAgain()
        {
            // Start fills url with the address the server listens on; the app is pointed at url
            // plus /api/.
            await using WebApplication server = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            string folder = AppStartTests.newDataFolder();
            HostSession app = HostMain.Start(folder, null, url + "/api/");
            await app.Run("tap Enter");
            await app.Run("tap btnManuallySetup");
            await app.Run("type https://hr.example.com " + url);
            // Before activation the setup is locked, so Next shows the password prompt instead of
            // moving on.
            Assert.Contains("This screen is locked.", await app.Run("tap Next"));
            await app.Run("type txtPassword wrong");
            Assert.Contains("Invalid password.", await app.Run("tap Continue"));
            // The invalid-password alert must be dismissed before Next can be tapped again.
            await app.Run("answer OK");
            await app.Run("tap Next");
            Assert.StartsWith("== UserLogin", await AppStartTests.activate(server, app));
            Assert.Equal("Ana's phone", app.App.Properties["devicename"]);
            await app.Run("quit");

            // The same phone started again goes straight to the login, then back to the setup to clear it.
            app = HostMain.Start(folder, null, url + "/api/");
            // Reusing folder keeps the stored properties, so the app opens straight on the login
            // screen.
            Assert.StartsWith("== UserLogin", app.Screen());
            Assert.Contains("[Clear settings]", await app.Run("tap btConfigServer2"));
            Assert.Contains("Do you want to clear all settings?", await app.Run("tap btnClearSettings"));
            Assert.StartsWith("== ServerConfig \"\"", await app.Run("answer Delete"));
            // Clearing sets the server URL to an empty string but removes the tenant key
            // altogether, so each is checked in its own way.
            Assert.Equal("", app.App.Properties["dispatcherBaseUrl"]);
            Assert.False(app.App.Properties.ContainsKey("tenantName"));
            await app.Run("quit");
            // A third start on the same folder proves the cleared state was written to the folder.
            Assert.StartsWith("== ServerConfig \"\"", HostMain.Start(folder, null, url + "/api/").Screen());
        }

        [Fact]
        public async Task AServerOfSeveralCompaniesAsksForTheTenant()
        {
            await using WebApplication server = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            // MultiTenancy is set on the live data before the app connects, so activation leads to
            // the tenant prompt.
            server.Services.GetRequiredService<ServerHost>().Data.MultiTenancy = true;
            HostSession app = HostMain.Start(AppStartTests.newDataFolder(), null, url + "/api/");
            await app.Run("tap Enter");
            await app.Run("tap btnManuallySetup");
            await app.Run("type https://hr.example.com " + url);
            await app.Run("tap Next");
            Assert.Contains("Enter the tenant name for this server", await AppStartTests.activate(server, app));
            await app.Run("type \"Tenant name\" ACME");
            Assert.StartsWith("== UserLogin", await app.Run("tap Connect"));
            Assert.Equal(("ACME", true), (app.App.Properties["tenantName"], app.App.Properties["lastServerIsMultiTenancy"]));
        }

        [Fact]
        public async Task TheQrCodeGivesServerTenantAndUser()
        {
            await using WebApplication server = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            string qr = Path.Combine(AppStartTests.newDataFolder(), "qr.png");
            // The encoded JSON carries the server address, a user and a tenant; the test later
            // expects these in the stored properties and the login field.
            PixelData pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 240, Height = 240 } }
                .Write("{\"a\":\"" + url + "\",\"l\":1,\"u\":\"ana\",\"t\":\"ACME\"}");
            using (SKBitmap bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888)))
            using (FileStream file = File.Create(qr))
            {
                // Copies the writer's pixel bytes into the bitmap's buffer, then encodes the
                // bitmap as PNG so the scanner screen can load it from a file.
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            HostSession app = HostMain.Start(AppStartTests.newDataFolder(), null, url + "/api/");
            try
            {
                await app.Run("tap Enter");
                await app.Run("tap btnLoadFromQrCode");
                // The scanner screen opens only after the permission prompt is answered with
                // Allow.
                Assert.StartsWith("== QrCodeScanner", await app.Run("answer Allow"));
                Assert.Contains("This screen is locked.", await app.Run("file " + qr));
                Assert.Contains("entry txtUser: \"ana\"", await AppStartTests.activate(server, app));
                Assert.Equal((url, "ACME"), (app.App.Properties["dispatcherBaseUrl"], app.App.Properties["tenantName"]));
            }
            finally
            {
                App.currentCultureInfo = null; // the QR code's language stays in a static
            }
        }
    }
}
