using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // J8, J9, J10: the home message board, its portlets and settings, the chatbot.
    [Collection("App")]
    public class MessageBoardTests
    {
        [Fact]
        public async Task AnaReadsTheNoticesConfirmsOneAndTheServerKeepsIt()
        {
            App.clearEmployeeWorkarea();
            WebApplication server = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            HostSession app = HostMain.Start(AppStartTests.newDataFolder(), null, url + "/api/");
            await app.Run("tap Enter");
            await app.Run("tap btnManuallySetup");
            await app.Run("type https://hr.example.com " + url);
            await app.Run("tap Next");
            // The host may call the app settled before the activation popup is up.
            for (int i = 0; i < 50 && !app.Screen().Contains("txtPassword"); i++)
                await Task.Delay(100);
            await AppStartTests.activate(server, app);
            await using (server)
            {
                ServerData data = server.Services.GetRequiredService<ServerHost>().Data;
                ServerNotice expenses = data.MessageBoard.Notices.Find(n => n.Id == 1);
                await app.Run("type txtUser ana");
                await app.Run("type txtPassword ana123");
                await app.Run("tap btnLogin");
                string board = await app.Run("answer Cancel");
                Assert.StartsWith("== MessageBoard", board);
                Assert.Contains("list lstMessageBoard: 4 items", board);
                Assert.Contains("1. \uF005 | New expense policy", board);
                foreach (ServerNotice each in data.MessageBoard.Notices)
                    Assert.Contains(each.Title, board);
                // Her hours bank, from TimesheetMobile.
                Assert.Contains("12:30", board);
                Assert.Contains("NOVEMBER / 2026", board);

                // The year-end party asks for no receipt: the swipe does not open.
                Assert.DoesNotContain("Confirm reading", await app.Run("swipe lstMessageBoard 2"));

                string notice = await app.Run("pick lstMessageBoard 1");
                Assert.StartsWith("== Popup", notice);
                Assert.Contains("Receipts older than that are not refunded.", notice);
                Assert.Empty(expenses.ReadBy);
                await app.Run("tap btnSendReceipt");
                Assert.Equal(new[] { 1 }, expenses.ReadBy);
                // The toast comes after a short pause.
                await Task.Delay(500);
                Assert.Contains("Reading confirmed.", app.Screen());
            }
        }
    }
}
