// Stand-in for the company's HR server (not to be had): the calls under /.net/index.ashx/ that
// PelneRix's RPCClientWeb makes, read and answered with PelneRix's own RPCBuffer, and a refusal
// for the maker's licensed web services (/api/...), which are not rebuilt.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class Session
    {
        public string Token { get; set; }
        public string DispatcherId { get; set; }
        public uint Handle { get; set; }
        public ServerUser User { get; set; }
        // Logged in with a password, but the second factor's code is not given yet.
        public bool FactorPending { get; set; }
        public Dictionary<uint, ServerClass> Transactions { get; } = new Dictionary<uint, ServerClass>();
        // The temporary files (GetTmpFile) made for this session, by key.
        public ConcurrentDictionary<string, byte[]> TmpFiles { get; } = new ConcurrentDictionary<string, byte[]>();
    }

    public class ServerHost
    {
        private const string NOT_LOGGED = "Session expired, please log in again.";
        private readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();
        private int _lastHandle;

        public ServerData Data { get; }

        public ServerHost(ServerData pData)
        {
            Data = pData;
        }

        public static string DefaultDataPath => Path.Combine(AppContext.BaseDirectory, "BeldaLor.Server.data.json");

        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--data");
            Build(args, i >= 0 && i + 1 < args.Length ? args[i + 1] : DefaultDataPath).Run();
        }

        // For tests: the stand-in on a free loopback port; ServerHost is in app.Services.
        public static WebApplication Start(string pDataPath, out string pUrl)
        {
            WebApplication app = Build(new[] { "--Logging:LogLevel:Default=Warning" }, pDataPath);
            app.Urls.Add("http://127.0.0.1:0");
            app.StartAsync().GetAwaiter().GetResult();
            pUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return app;
        }

        public static WebApplication Build(string[] pArgs, string pDataPath)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(pArgs);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            ServerHost server = new ServerHost(ServerData.Load(pDataPath));
            builder.Services.AddSingleton(server);
            WebApplication app = builder.Build();
            // Handlers take HttpRequest: one taking only HttpContext binds as a RequestDelegate and its IResult is dropped.
            const string root = "/.net/index.ashx/";
            app.MapGet(root + "checkNewMobile", server.checkNewMobile);
            app.MapGet(root + "mobileReady", () => Results.Json(new { success = true }));
            app.MapPost(root + "loginNewMobile", server.login);
            app.MapPost(root + "mobileGetRealDateTime", server.realDateTime);
            app.MapPost(root + "mobileAction", server.action);
            app.MapPost(root + "MobileLockPassword", server.lockPassword);
            app.MapPost(root + "MobileSendEntryRemotely", server.sendEntryRemotely);
            Accounts.Map(app, server, root);
            app.MapPost(root + "mobileGetEventWaitingApprove", server.eventsWaitingApproval);
            app.MapPost(root + "mobileDoApproveEvents", server.approveEvents);
            app.MapPost(root + "WFAttachments", (HttpRequest r) => WorkflowAttachments.Answer(server, r));
            app.MapPost(root + "GetTmpFile", (HttpRequest r) => WorkflowAttachments.TmpFile(server, r));
            app.MapGet(root + "getCustomerConfigurations", (string fileHash) => ServerCustomization.answer(server.Data, fileHash));
            app.MapGet("/mainMobileChatBot.html", (HttpRequest r) => DashboardProviderClass.ChatBotPage(server, r));
            app.MapGet("/.net/MobileDashBoard.aspx", (HttpRequest r) => DashboardProviderClass.DashboardPage(server, r));
            app.MapPost("/api/{**name}", () => Results.Text("Refused: the licensed web services are not available.", statusCode: 403));
            return app;
        }

        private IResult checkNewMobile()
        {
            RPCBuffer info = new RPCBuffer();
            info.writeBoolField(true, Data.MultiTenancy);
            info.writeStringField(false, Data.ServerVersion);
            info.writeStringField(false, Data.DispatcherVersion);
            info.writeIntField(false, RPCClientConsts.MAXIMUM_TRANSPORT_PROTOCOL_REVISION);
            info.writeIntField(false, Data.AuthMode);
            info.appendRecord();
            foreach (byte language in Data.Languages)
                info.writeByteField(false, language);
            RPCBuffer answer = ok();
            info.saveToStream(answer.appendBlobField(true));
            return send(answer);
        }

        private async Task<IResult> login(HttpRequest pRequest)
        {
            RPCBuffer request = await read(pRequest, false);
            ServerUser user = Data.Users.Find(u => string.Equals(u.User, request.fieldAsString[0], StringComparison.OrdinalIgnoreCase));
            if (user == null || user.Password != request.fieldAsString[1])
                return error("Invalid user name or password.");
            if (user.MustChangePassword)
                return error("Your password has expired. Choose a new one.", nameof(PelneRix.Utils.EnumUtils.ApErrorType.etNeedChangePassword));
            RPCBuffer answer = loginAnswer(pRequest.HttpContext.Response, user);
            // Revision 1 of each server class the app names in its second record.
            request.next();
            writeRevisions(answer, request);
            return send(answer);
        }

        internal static void writeRevisions(RPCBuffer answer, RPCBuffer request)
        {
            for (int i = 0; i < request.fieldCount; i++)
            {
                answer.writeCardinalField(true, GlobalRPCMessages.UM_CLASS_REVISION);
                answer.writeStringField(false, request.fieldAsString[i]);
                answer.writeIntField(false, 1);
            }
        }

        // A new session for pUser (cookie ts) and the login data record after the status record.
        internal RPCBuffer loginAnswer(HttpResponse pResponse, ServerUser user)
        {
            Session session = new Session { Token = Guid.NewGuid().ToString("N"), DispatcherId = Guid.NewGuid().ToString("N"), Handle = newHandle(), User = user };
            _sessions[session.Token] = session;
            pResponse.Cookies.Append("ts", session.Token, new CookieOptions { Path = "/" });
            RPCBuffer answer = ok();
            answer.writeCardinalField(true, session.Handle);
            answer.writeStringField(false, session.DispatcherId);
            answer.writeIntField(false, user.IdUser);
            answer.writeStringField(false, user.User);
            answer.writeStringField(false, user.FullName);
            answer.writeStringField(false, user.Alias);
            answer.writeIntField(false, user.Gender);
            answer.writeStringField(false, user.Email);
            answer.writeIntField(false, user.IdCountry);
            answer.writeByteArrayField(false, new byte[0]); // no photo
            answer.writeStringField(false, user.JobTitle);
            answer.writeIntField(false, user.EmployeeId);
            answer.writeBoolField(false, user.IsManager);
            answer.writeIntField(false, user.PersonalDataQuery);
            answer.writeIntField(false, user.UserProfileId);
            answer.writeIntField(false, user.WebWorkareaId);
            answer.writeIntField(false, user.ManagerProfileId);
            answer.writeIntField(false, user.ManagerWorkareaId);
            answer.writeBoolField(false, user.KioskMode);
            // The second factor: the handle of the transaction that takes its code, and what was sent.
            uint factor = 0;
            string factorMessage = "";
            if (user.AuthFactors.Count > 0)
            {
                factor = open(session, "AuthenticationFactor", "").Item1;
                factorMessage = ((AuthenticationFactorClass)session.Transactions[factor]).SendCode(user.AuthFactors[0]);
                session.FactorPending = true;
            }
            answer.writeIntField(false, (int)factor);
            answer.writeStringField(false, factorMessage);
            answer.writeIntField(false, user.ModelPasswordReset);
            // The app offers to set up the security questions while the user has fewer answers than asked.
            answer.writeBoolField(false, user.SecurityAnswers.Count < Data.SecurityAnswersRequired);
            return answer;
        }

        private IResult realDateTime(HttpRequest pRequest)
        {
            Session session = find(pRequest);
            if (session == null)
                return error(NOT_LOGGED);
            ServerUser user = session.User;
            RPCBuffer answer = new RPCBuffer();
            answer.writeDateTimeField(true, DateTime.Now);
            answer.writeBoolField(false, user.CanPunch);
            answer.writeStringField(false, Data.PrivacyTermTitle);
            answer.writeStringField(false, Data.PrivacyTermText);
            answer.writeBoolField(false, user.PrivacyTermAccepted);
            answer.writeBoolField(false, user.DeviceAccess);
            answer.writeBoolField(false, user.Perimeter);
            answer.writeBoolField(false, user.GpsTimezone);
            answer.writeIntField(false, user.PunchMessageSeconds);
            return send(answer);
        }

        // [b onlyCheck, s password, s tenant] -> [b true, b result]: with onlyCheck, whether this phone
        // must give the activation password; else, whether the password given is it.
        private async Task<IResult> lockPassword(HttpRequest pRequest)
        {
            RPCBuffer request = await read(pRequest, false);
            bool asked = !string.IsNullOrEmpty(Data.ActivationPassword);
            RPCBuffer answer = ok();
            answer.writeBoolField(false, request.fieldAsBool[0] ? asked : !asked || request.fieldAsString[1] == Data.ActivationPassword);
            return send(answer);
        }

        // Offline punches sent without a transaction (OfflineClockInOutHandler, IsRemote) -> [b accepted].
        private async Task<IResult> sendEntryRemotely(HttpRequest pRequest)
        {
            RPCBuffer request = await read(pRequest, false);
            lock (Data)
            {
                try
                {
                    Data.VirtualClock.AddOffline(Data, request);
                }
                catch (ServerError e)
                {
                    return error(e.Message);
                }
            }
            return send(ok());
        }

        // The manager's approvals of an employee's events (ApprovalClasses.cs).
        private async Task<IResult> eventsWaitingApproval(HttpRequest pRequest)
        {
            if (find(pRequest) == null)
                return error(NOT_LOGGED);
            RPCBuffer request = await read(pRequest, true);
            lock (Data)
                return send(Approvals.Waiting(Data.Timesheet, request));
        }

        private async Task<IResult> approveEvents(HttpRequest pRequest)
        {
            if (find(pRequest) == null)
                return error(NOT_LOGGED);
            RPCBuffer request = await read(pRequest, true);
            lock (Data)
            {
                try
                {
                    Approvals.Decide(Data.Timesheet, request);
                }
                catch (ServerError e)
                {
                    return error(e.Message);
                }
            }
            return send(ok());
        }

        private async Task<IResult> action(HttpRequest pRequest)
        {
            Session session = find(pRequest);
            if (session == null)
                return error(NOT_LOGGED);
            RPCBuffer request = await read(pRequest, true);
            string action = pRequest.Query["action"];
            lock (Data)
            {
                switch (action)
                {
                    case "trxCreate":
                        (uint handle, string message) = open(session, request.fieldAsString[0], request.fieldAsString[1]);
                        if (message != null)
                            return error(message);
                        RPCBuffer answer = ok();
                        answer.writeCardinalField(true, handle);
                        return send(answer);
                    case "trxExec":
                    case "trxAsync":
                        return execute(session, request);
                    case "trxSimpleExec":
                        return simpleExecute(session, request);
                    case "trxTerm":
                        session.Transactions.Remove(request.fieldAsCardinal[0]);
                        return send(ok());
                    case "rptDownload":
                        return ReportFiles.Download(pRequest.HttpContext.Response, session, Data, request) ?? error("No report file " + request.fieldAsString[1]);
                    case "logoff":
                        _sessions.TryRemove(session.Token, out _);
                        return send(ok());
                }
            }
            return error("Unknown action " + action);
        }

        // [c handle, c msg, B{in}] [c expected...] -> [c reply msg, B{reply}]
        private IResult execute(Session pSession, RPCBuffer pRequest)
        {
            if (!pSession.Transactions.TryGetValue(pRequest.fieldAsCardinal[0], out ServerClass serverClass))
                return error("Invalid transaction handle " + pRequest.fieldAsCardinal[0]);
            try
            {
                (uint message, RPCBuffer reply) = serverClass.Exec(pRequest.fieldAsCardinal[1], nested(pRequest, 2));
                RPCBuffer answer = ok();
                answer.writeCardinalField(true, message);
                reply.saveToStream(answer.appendBlobField(false));
                return send(answer);
            }
            catch (ServerError e)
            {
                return error(e.Message);
            }
        }

        // [s class, s context] or [c handle], [c expected...], then [c msg, B{in}] per request
        // -> [i ExecutionResult, c handle, s error], then [c reply msg, B{reply}] per request, in order.
        private IResult simpleExecute(Session pSession, RPCBuffer pRequest)
        {
            ExecutionResult result = ExecutionResult.reOK;
            string message = null;
            uint handle;
            if (pRequest.fieldType[0] == RPCFieldType.dtString)
            {
                (handle, message) = open(pSession, pRequest.fieldAsString[0], pRequest.fieldAsString[1]);
                if (message != null)
                    result = ExecutionResult.reProcNotFound;
            }
            else if (!pSession.Transactions.ContainsKey(handle = pRequest.fieldAsCardinal[0]))
            {
                result = ExecutionResult.reInvalidHandle;
                message = "Invalid transaction handle " + handle;
            }
            List<(uint, RPCBuffer)> replies = new List<(uint, RPCBuffer)>();
            if (message == null)
            {
                try
                {
                    pRequest.next();
                    pRequest.next();
                    for (; !pRequest.eof; pRequest.next())
                        replies.Add(pSession.Transactions[handle].Exec(pRequest.fieldAsCardinal[0], nested(pRequest, 1)));
                }
                catch (ServerError e)
                {
                    result = ExecutionResult.reError;
                    message = e.Message;
                    replies.Clear();
                }
            }
            RPCBuffer answer = ok();
            answer.writeIntField(true, (int)result);
            answer.writeCardinalField(false, handle);
            answer.writeStringField(false, message ?? "");
            foreach ((uint replyMessage, RPCBuffer reply) in replies)
            {
                answer.writeCardinalField(true, replyMessage);
                reply.saveToStream(answer.appendBlobField(false));
            }
            return send(answer);
        }

        private (uint, string) open(Session pSession, string pClassName, string pContext)
        {
            if (!ServerClass.Classes.TryGetValue(pClassName, out Func<ServerClass> create))
                return (0, "Unknown server class " + pClassName);
            if (pSession.FactorPending && pSession.Transactions.Count > 0)
                return (0, "Enter the code sent to you first.");
            ServerClass serverClass = create();
            serverClass.Name = pClassName;
            serverClass.Context = pContext;
            serverClass.Session = pSession;
            serverClass.Data = Data;
            uint handle = newHandle();
            pSession.Transactions[handle] = serverClass;
            return (handle, null);
        }

        private uint newHandle()
        {
            return (uint)Interlocked.Increment(ref _lastHandle);
        }

        internal Session find(HttpRequest pRequest)
        {
            string token = pRequest.Headers["tsc"];
            if (string.IsNullOrEmpty(token))
                token = pRequest.Cookies["ts"];
            return token != null && _sessions.TryGetValue(token, out Session session) ? session : null;
        }

        // The session a web page names by its dispatcher id (cookie or parameter SessionID).
        internal Session findBySessionId(string pSessionId) => _sessions.Values.FirstOrDefault(s => !string.IsNullOrEmpty(pSessionId) && s.DispatcherId == pSessionId);

        // A plain HTML page for the app's web views.
        internal static IResult webPage(string pBody, int pStatus = 200) =>
            Results.Content("<html><body>" + pBody + "</body></html>", "text/html", statusCode: pStatus);

        // The request's one buffer part (RPCClientWeb.bufferToContent), on its first record after
        // the header record [s app, s version, i language] that a logged-in client puts first.
        internal static async Task<RPCBuffer> read(HttpRequest pRequest, bool pHeader)
        {
            string boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(pRequest.ContentType).Boundary).Value;
            MultipartSection section = await new MultipartReader(boundary, pRequest.Body).ReadNextSectionAsync();
            MemoryStream stream = new MemoryStream();
            using (Stream body = section.ContentType == "application/x.rpcbuffer.gzip" ? new GZipStream(section.Body, CompressionMode.Decompress) : section.Body)
                await body.CopyToAsync(stream);
            RPCBuffer buffer = new RPCBuffer();
            buffer.loadFromStream(stream, -1);
            buffer.first();
            if (pHeader && pRequest.Headers.ContainsKey("tsc"))
                buffer.next();
            return buffer;
        }

        private static RPCBuffer nested(RPCBuffer pBuffer, int pIndex)
        {
            RPCBuffer buffer = new RPCBuffer();
            buffer.loadFromStream(pBuffer.getStreamField(pIndex), -1);
            buffer.first();
            return buffer;
        }

        internal static RPCBuffer ok()
        {
            RPCBuffer buffer = new RPCBuffer();
            buffer.writeBoolField(true, true);
            return buffer;
        }

        // A status record [b false, s message]: the client raises ERPCError with the message.
        internal static IResult error(string pMessage, string pErrorType = null)
        {
            RPCBuffer buffer = new RPCBuffer();
            buffer.writeBoolField(true, false);
            buffer.writeStringField(false, pMessage);
            // A typed error carries its ApErrorType name in field 4.
            if (pErrorType != null)
            {
                buffer.writeStringField(false, "");
                buffer.writeStringField(false, "");
                buffer.writeStringField(false, pErrorType);
            }
            return send(buffer);
        }

        internal static IResult send(RPCBuffer pBuffer)
        {
            MemoryStream stream = new MemoryStream();
            pBuffer.saveToStream(stream);
            return Results.Bytes(stream.ToArray(), "application/x.rpcbuffer");
        }
    }
}
