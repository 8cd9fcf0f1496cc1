using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Pages.Payslip;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace BeldaLor.Tests
{
    // J19: ana picks a month of her payslips, sees its lines and net pay, and saves its PDF.
    [Collection("App")]
    public class PayslipTests
    {
        // Logged in, the page that menu object 1400 opens. (Until logging in runs from UserLogin,
        // issue 9, the app's client logs in and the page is pushed as the menu does.)
        private static async Task openPayslip(WebApplication pServer, HostSession pApp)
        {
            // A slow start can leave the activation popup up after startWithServer typed into it.
            for (int i = 0; i < 40 && !pApp.Screen().StartsWith("== UserLogin"); i++)
            {
                if (pApp.Screen().Contains("-- alert"))
                    await pApp.Run("answer OK");
                else if (pApp.Screen().Contains("entry txtPassword: \"\""))
                    await AppStartTests.activate(pServer, pApp);
                await Task.Delay(250);
            }
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                Assert.True(await App.client.login("ana", "ana123", "", ""));
                if (Application.Current.MainPage is not NavigationPage)
                    Application.Current.MainPage = new NavigationPage(new ContentPage());
                App.pushPage(new PayslipValues(""));
            });
        }

        [Fact]
        public async Task AnaPicksAMonthSeesItsNetPayAndSavesItsPdf()
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerData data = server.Services.GetRequiredService<ServerHost>().Data;
                ServerPayslip november = data.Payslips.Find(p => p.EmployeeId == 101 && p.Date == new System.DateTime(2026, 11, 30));
                double net = november.Lines.Sum(l => l.Discount ? -l.Value : l.Value);
                await openPayslip(server, app);
                string screen = await app.Run("screen");
                for (int i = 0; i < 40 && !screen.Contains("Net pay for OCTOBER"); i++)
                    screen = await app.Run("screen");
                Assert.Contains("1. NOV | 30", screen);
                Assert.Contains("2.* OCT | 31", screen);

                // Her November payslip, picked on the salary chart.
                screen = await app.Run("tap 11/30/2026 00:00:00: 3432.3");
                Assert.Contains("Net pay for NOVEMBER", screen);
                Assert.Contains("1. Base salary | 4,200.00", screen);
                Assert.Contains("3. Income tax | -305.70", screen);
                var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
                Assert.Equal(net.ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture), lines[lines.IndexOf("Net pay") + 1]);

                // Storage refused: the app says it needs it and saves nothing.
                await app.Run("tap Save");
                Assert.Contains("allow the app to access storage", await app.Run("answer Deny"));
                await app.Run("answer OK");
                await app.Run("tap Save");
                await app.Run("answer Allow");
                string pdf = Path.Combine(DeviceStandIn.DataFolder, "files", "Payslips", november.PaymentId + "_20261130.pdf");
                Assert.True(File.Exists(pdf));
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            }
        }
    }
}
