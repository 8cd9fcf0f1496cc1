/*
 * Exercises the server through RPCClientWeb directly, without the app's screens. One test covers a
 * login, a read of the timesheet configuration, push-notification registration and deletion in two
 * transaction styles, an unknown class and a disconnect. The other covers two refused logins. Each
 * test starts its own server with ServerHost.Start. Clients come from newClient, whose handler
 * uses the client's cookie container so the session cookie from login is sent on later calls.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RPCMessages;
using Xunit;

namespace BeldaLor.Tests
{
    // The server stand-in (stubs/Server) as the app's own client, RPCClientWeb, sees it.
    public class ServerLoginTests
    {
        /// <summary>
        /// Each message id serves as both the request id and the only expected reply id in its
        /// transaction.
        /// </summary>
        private const uint REGISTER = ApplicationRPCMessages.AM_REGISTER_USER_PUSH_NOTIFICATION_ID;
        private const uint DELETE = ApplicationRPCMessages.AM_DELETE_USER_PUSH_NOTIFICATION_ID;

        /// <summary>
        /// Builds a new client per call; the refused-login test uses a fresh one for each attempt,
        /// so no session carries over.
        /// </summary>
        private static RPCClientWeb newClient(string pUrl)
        {
            // As the Android head's HttpStackDroid builds it: the handler shares the client's cookie jar.
            return new RPCClientWeb((uri, cookies, proxy) => new HttpClientHandler { CookieContainer = cookies, UseCookies = true, Proxy = proxy, UseProxy = true, AutomaticDecompression = DecompressionMethods.None })
            {
                serverAddress = pUrl, applicationName = "BeldaLor", version = "1.0"
            };
        }

        [Fact]
        public async Task ManagerLogsInRunsTransactionsAndLogsOff()
        {
            await using WebApplication app = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            ServerUser bruno = app.Services.GetRequiredService<ServerHost>().Data.Users.Find(u => u.User == "bruno");
            RPCClientWeb client = newClient(url);

            Assert.True(await client.login("bruno", "bruno123", "", ""));
            Assert.Equal(("bruno", 102, true, "Bruno"), (client.userName, client.employeeId, client.isManager, client.userAlias));
            // The first date-time field returned by configTimesheet must be within five seconds of
            // the local clock.
            Assert.InRange((DateTime.Now - (await client.configTimesheet()).fieldAsDateTime[0]).TotalSeconds, -5, 5);

            RPCBuffer register = new RPCBuffer();
            register.writeStringField(true, "bruno");
            register.writeStringField(false, "push-1");
            register.writeStringField(false, "phone");
            // simpleTransactionExecute runs the request and returns a transaction handle, which is
            // still terminated explicitly below.
            var (result, handle, replies, _) = await client.simpleTransactionExecute("ApWebServicesCommunication", "", new[] { new RequestPair(REGISTER, register) }, new[] { REGISTER });
            Assert.Equal((ExecutionResult.reOK, REGISTER), (result, replies[0].message));
            // Reads the server's user record directly to confirm the registration stored the push
            // id.
            Assert.Equal(new[] { "push-1" }, bruno.PushIds);
            await client.transactionTerminate(handle);

            // The second style creates the transaction first, then executes against its handle.
            uint push = await client.transactionCreate("PushNotification", "");
            RPCBuffer delete = new RPCBuffer();
            delete.writeStringField(true, "push-1");
            Assert.Equal(DELETE, (await client.transactionExecute(push, DELETE, delete, new[] { DELETE })).message);
            Assert.Empty(bruno.PushIds);
            await client.transactionTerminate(push);

            // An unknown server class surfaces as ERPCError carrying the server's message text.
            Assert.Equal("Unknown server class Payroll", (await Assert.ThrowsAsync<ERPCError>(() => client.transactionCreate("Payroll", ""))).Message);
            Assert.Equal(ExecutionResult.reOK, await client.serverDisconnect());
        }

        [Fact]
        public async Task RefusedLoginsRaiseTheServersError()
        {
            await using WebApplication app = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            // A wrong password raises the plain ERPCError, not the typed one.
            ERPCError error = await Assert.ThrowsAsync<ERPCError>(() => newClient(url).login("ana", "wrong", "", ""));
            Assert.Equal("Invalid user name or password.", error.Message);
            // A typed error names what the user must do.
            ERPCErrorTyped typed = await Assert.ThrowsAsync<ERPCErrorTyped>(() => newClient(url).login("carla", "carla123", "", ""));
            Assert.Equal(("Your password has expired. Choose a new one.", PelneRix.Utils.EnumUtils.ApErrorType.etNeedChangePassword), (typed.Message, typed.ErrorType));
        }
    }
}
