/*
 * Tests vacation requests for user ana in two ways, checking each outcome in the server's
 * SolicitacaoFeriasProvider rows. One test goes through the app's VacationRequest page; the other
 * drives VacationRequestRemote directly over RPCClientWeb. Both walk the same sequence: a period
 * with days but no start is refused, then one with more days than the balance, then a valid
 * request is kept. Each then reads the row's start, days, status and remaining days back from the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelneRix.Client;
using PelneRix.RemoteComponents.VacationRequest;
using Xunit;

namespace BeldaLor.Tests
{
    // Request a vacation (VacationRequest on the generic provider SolicitacaoFeriasProvider).
    [Collection("App")]
    public class VacationRequestTests
    {
        private static Task<string> openVacations(HostSession pApp) => AppStartTests.openFromMenu(pApp, "Vacations");

        /// <summary>
        /// Taps Send request, checks the confirmation prompt and answers OK. It returns the screen
        /// that follows, which holds either the server's refusal or its success message.
        /// </summary>
        private static async Task<string> send(HostSession pApp)
        {
            Assert.Contains("Your request will be sent", await pApp.Run("tap Send request"));
            return await pApp.Run("answer OK");
        }

        [Fact]
        public async Task AnaRequestsTwoPeriodsWithinHerBalanceAndTheServerKeepsThem()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                // rows is the provider's table on the server; ana() searches it again on each
                // call, so every assert sees the latest values.
                List<Dictionary<string, object>> rows = server.Services.GetRequiredService<ServerHost>().Data.Providers["SolicitacaoFeriasProvider"].Rows;
                // Equals is used because cell values are boxed objects, where == would compare
                // references.
                Dictionary<string, object> ana() => rows.Find(r => Equals(r["CONTRATADO"], 101));
                await AppStartTests.login(app, "ana", "ana123");

                string screen = await openVacations(app);
                Assert.StartsWith("== VacationRequest", screen);
                // Carriage returns are stripped so the two-line label matches whatever line
                // endings the screen uses.
                Assert.Contains("1ST PERIOD\n  PENDING SCHEDULE", screen.Replace("\r", ""));
                Assert.Contains("30 DAYS LEFT", screen);
                Assert.Contains("REST PERIOD 2026/2027: 30 DAYS", screen);
                Assert.Contains("3. Days left | 30", await app.Run("tap layBalanceDetails"));
                await app.Run("back");

                // Days without a start, then more days than the balance: the server refuses both.
                await app.Run("tap 2");
                // Days are entered before any start, so the server first refuses for the missing
                // start.
                await app.Run("type frame 40");
                await app.Run("tap OK");
                Assert.Contains("Give the start of the 1st period.", await send(app));
                await app.Run("answer OK");
                await app.Run("tap 1");
                await app.Run("date frame 2027-01-11");
                // With a start given, 40 days exceeds the balance of 30 and is refused.
                Assert.Contains("You asked for 40 days, but your balance is 30 days.", await send(app));
                await app.Run("answer OK");
                // After both refusals the row's status is still 1, showing nothing was stored.
                Assert.Equal(1, ana()["STATUS1"]);
                await app.Run("tap 2");
                await app.Run("type frame 10");
                await app.Run("tap OK");
                Assert.Contains("Request sent successfully.", await send(app));
                // Worked numbers: a balance of 30 minus 10 days leaves 20.0, and status moves from
                // 1 to 4.
                Assert.Equal((new DateTime(2027, 1, 11), 10, 4, 20.0), (ana()["INICIO1"], ana()["DIAS1"], ana()["STATUS1"], ana()["DIAS_RESTANTES"]));
                await AppStartTests.askRatingLater(app);

                // Opened again, the first period waits for approval; a second one is added.
                screen = await openVacations(app);
                Assert.Contains("1ST PERIOD\n  WAITING APPROVAL", screen.Replace("\r", ""));
                Assert.Contains("2. [self] | Days | 10", screen);
                Assert.Contains("20 DAYS LEFT", screen);
                screen = await app.Run("tap Add period");
                Assert.Contains("2ND PERIOD\n  PENDING SCHEDULE", screen.Replace("\r", ""));
                await app.Run("tap 3");
                await app.Run("date frame 2027-03-01");
                await app.Run("tap 4");
                await app.Run("type frame 15");
                await app.Run("tap OK");
                Assert.Contains("Request sent successfully.", await send(app));
                // The second period takes 15 of the 20 left, leaving 5.0; the first period's 10
                // days and status 4 are unchanged.
                Assert.Equal((new DateTime(2027, 3, 1), 15, 4, 5.0), (ana()["INICIO2"], ana()["DIAS2"], ana()["STATUS2"], ana()["DIAS_RESTANTES"]));
                Assert.Equal((10, 4), (ana()["DIAS1"], ana()["STATUS1"]));
            }
        }

        // The page's remote component, as the app's own client drives it, against the server stand-in.
        [Fact]
        public async Task TheProviderShowsTheBalanceRefusesMistakesAndKeepsTheRequest()
        {
            await using WebApplication server = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            List<Dictionary<string, object>> rows = server.Services.GetRequiredService<ServerHost>().Data.Providers["SolicitacaoFeriasProvider"].Rows;
            // The handler shares the client's cookie container, so the login session carries to
            // the component's later calls.
            RPCClientWeb client = new RPCClientWeb((uri, cookies, proxy) => new HttpClientHandler { CookieContainer = cookies, UseCookies = true }) { serverAddress = url, applicationName = "BeldaLor", version = "1.0" };
            Assert.True(await client.login("ana", "ana123", "", ""));
            // The component is bound to the employee id the client holds after login, so it is
            // built only once login has succeeded.
            VacationRequestRemote vacation = new VacationRequestRemote(client, client.employeeId) { workflowFormId = 301 };
            Assert.True((await vacation.initialize()).success);
            Assert.Equal((2, 30.0, 1, "2026/2027"), (vacation.qtyMaxPeriods, vacation.getInitialBalance(), vacation.periodRest, vacation.getInitialRestPeriod()));
            Assert.True((await vacation.getCurrentPeriodInfo()).success);
            // No period is in use yet; statusPeriods lists three entries, the first pending its
            // schedule.
            Assert.Equal((0, "Rest period 2026/2027: 30 days", 3), (vacation.qtyPeriodsInUse, vacation.periodReferenceDesc, vacation.statusPeriods.Count));
            Assert.Equal(("1st period", VacationPeriodStatus.vpsPendingSchedule), (vacation.statusPeriods[0].dssPeriod, vacation.statusPeriods[0].status));

            // Fields are set directly on the current record after startInsertState, and one period
            // is counted as added before each send.
            vacation.startInsertState();
            vacation.getCurrentRecord()["DIAS1"].asInteger = 40;
            vacation.qtyPeriodsAdded = 1;
            Assert.Contains("Give the start of the 1st period.", (await vacation.sendRequest()).errorMessage);
            vacation.getCurrentRecord()["INICIO1"].asDateTime = new DateTime(2027, 1, 11);
            Assert.Contains("You asked for 40 days, but your balance is 30 days.", (await vacation.sendRequest()).errorMessage);
            vacation.getCurrentRecord()["DIAS1"].asInteger = 10;
            Assert.True((await vacation.sendRequest()).success);

            Dictionary<string, object> ana = rows.Find(r => Equals(r["CONTRATADO"], 101));
            Assert.Equal((new DateTime(2027, 1, 11), 10, 4, 20.0), (ana["INICIO1"], ana["DIAS1"], ana["STATUS1"], ana["DIAS_RESTANTES"]));
            // The balance read back drops to 20.0 once the request is kept.
            Assert.Equal(20.0, vacation.getInitialBalance());
            Assert.True((await vacation.loadBalanceDetailsList()).success);
            // The third balance detail is the days left, matching the row's 20.0.
            Assert.Equal(("Days left", 20.0), (vacation.balanceDaysInfo[2].label, vacation.balanceDaysInfo[2].value));
            Assert.True((await vacation.getCurrentPeriodInfo()).success);
            // Reading the period info again shows the first period now in use and waiting for
            // approval.
            Assert.Equal((1, VacationPeriodStatus.vpsWaitingApproval, "WAITING APPROVAL"), (vacation.qtyPeriodsInUse, vacation.statusPeriods[0].status, vacation.statusPeriods[0].dssStatus));
            await vacation.terminate();
        }
    }
}
