using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // Ana opens her payslips from the menu, sees October's special amounts, picks November,
    // sees the net pay the server's lines add up to, shares its PDF, finds no payslip of profit sharing
    // and sees each calculation base once, of her 13th salary and of October.
    [Collection("App")]
    public class PayslipTests
    {
        [Fact]
        public async Task AnaSeesTwoMonthsSharesTheNovemberPdfAndFindsNoProfitSharing()
        {
            (WebApplication server, HostSession app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerData data = server.Services.GetRequiredService<ServerHost>().Data;
                ServerPayslip november = data.Payslips.Find(p => p.EmployeeId == 101 && p.Date == new System.DateTime(2026, 11, 30));
                double net = november.Lines.Sum(l => l.Discount ? -l.Value : l.Value);
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Payments");
                string screen = await AppStartTests.waitFor(app, "Net pay for OCTOBER");
                Assert.Contains("1. NOV | 30", screen);
                Assert.Contains("2.* OCT | 31", screen);

                Assert.Contains("1. Severance fund deposit | 334.40", await app.Run("tap \"Special funds\""));
                await app.Run("back");

                // November, picked on the salary chart.
                screen = await app.Run("tap 11/30/2026 00:00:00: 3432.3");
                Assert.Contains("Net pay for NOVEMBER", screen);
                Assert.Contains("3. Income tax | -305.70", screen);
                var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
                Assert.Equal(net.ToString("#,##0.00", CultureInfo.InvariantCulture), lines[lines.IndexOf("Net pay") + 1]);

                // Storage refused: the app says it needs it; allowed: the PDF is written and shared.
                await app.Run("tap Share");
                await AppStartTests.waitFor(app, "[Deny]");
                Assert.Contains("allow the app to access storage", await app.Run("answer Deny"));
                await app.Run("answer OK");
                await app.Run("tap Share");
                await AppStartTests.waitFor(app, "[Allow]");
                await app.Run("answer Allow");
                string pdf = Path.Combine(DeviceStandIn.DataFolder, "files", "Payslips", november.PaymentId + "_20261130.pdf");
                Assert.True(File.Exists(pdf));
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));

                // A process with no payslip of hers: the page's own message.
                await app.Run("tap \"10/31/2026 00:00:00: 3362.05\"");
                await app.Run("tap \"Other payments\"");
                await app.Run("tap layMainLayout");
                Assert.Contains("No payslip found for this period.", await app.Run("tap \"Profit sharing\""));
                // The 13th salary, then monthly pay again: each calculation base shows once.
                await app.Run("answer OK");
                await app.Run("tap layMainLayout");
                await app.Run("tap \"13th salary\"");
                Assert.Contains("lstPayslipTaxBases: 1 items", await app.Run("tap layCalculationsBasesBar"));
                Assert.Contains("lstPayslipTaxBases: 2 items", await app.Run("tap \"Monthly payment\""));
            }
        }
    }
}
