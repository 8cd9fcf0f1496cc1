// Stand-in for the HR server's account services (not to be had): the second factor's code, the
// password change and reset (by e-mail or by security questions), the security questions
// (PerguntasSeguranca), the privacy term (DefSisTermoPrivacidade) and the single sign-on page.
// What the server would send by e-mail or SMS is written to its console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    public class ServerSecurityQuestion
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    public class ServerSecurityAnswer
    {
        public int Id { get; set; }
        public int QuestionId { get; set; }
        public string Answer { get; set; }
    }

    public static class Accounts
    {
        private static readonly Random _random = new Random();

        public static void Map(WebApplication app, ServerHost server, string root)
        {
            app.MapPost(root + "mobileChangePassword", (HttpRequest r) => changePassword(server.Data, r));
            app.MapGet(root + "checkForgotPassword", (string username) => checkForgotPassword(server.Data, username));
            app.MapGet(root + "mobileResetPassword", (string username, string cosEmail) => resetPassword(server.Data, username, cosEmail));
            app.MapPost(root + "MobileResetPasswordSecurityQuestion", (HttpRequest r) => answerQuestions(server.Data, r));
            app.MapGet(root + "login", (string message) => Results.Content(ssoPage(message ?? ""), "text/html"));
            app.MapPost(root + "LoginBySSO", (HttpRequest r) => loginBySso(server, r));
            app.MapPost(root + "getServerClassRevisions", (HttpRequest r) => classRevisions(server, r));
        }

        internal static ServerUser find(ServerData pData, string pUser) =>
            pData.Users.Find(u => string.Equals(u.User, pUser, StringComparison.OrdinalIgnoreCase));

        // A six-digit code or password, as the server would send it.
        internal static string newCode() => _random.Next(100000, 1000000).ToString();

        // [s user, s password, s tenant, s new, s new again, s captcha]; the password is the
        // current one, or "SecurityQuestionsOk" just after the security questions were answered.
        private static async Task<IResult> changePassword(ServerData pData, HttpRequest pRequest)
        {
            RPCBuffer request = await ServerHost.read(pRequest, false);
            lock (pData)
            {
                ServerUser user = find(pData, request.fieldAsString[0]);
                string password = request.fieldAsString[1], newPassword = request.fieldAsString[3];
                if (user == null || !(user.Password == password || password == "SecurityQuestionsOk" && user.SecurityQuestionsAnswered))
                    return ServerHost.error("Invalid user name or password.");
                if (string.IsNullOrEmpty(newPassword) || newPassword != request.fieldAsString[4])
                    return ServerHost.error("The new password and its confirmation differ.");
                if (newPassword == user.Password)
                    return ServerHost.error("The new password must differ from the current one.");
                user.Password = newPassword;
                user.MustChangePassword = false;
                user.SecurityQuestionsAnswered = false;
            }
            return ServerHost.send(ServerHost.ok());
        }

        // R1[B{R0[s message], (R1[s "SecurityQuestions", then s id, s text per question])}]
        private static IResult checkForgotPassword(ServerData pData, string username)
        {
            ServerUser user = find(pData, username);
            if (user == null)
                return ServerHost.error("Unknown user " + username + ".");
            RPCBuffer record = new RPCBuffer();
            if (user.ModelPasswordReset == 3)
            {
                if (user.SecurityAnswers.Count == 0)
                    return ServerHost.error("You have no security questions set up. Ask your HR department for a new password.");
                record.writeStringField(true, "Answer your security questions.");
                record.writeStringField(true, "SecurityQuestions");
                foreach (ServerSecurityAnswer answer in user.SecurityAnswers)
                {
                    record.writeStringField(false, answer.QuestionId.ToString());
                    record.writeStringField(false, pData.SecurityQuestions.Find(q => q.Id == answer.QuestionId)?.Text ?? "");
                }
            }
            else
                record.writeStringField(true, "Enter your e-mail address.");
            return blob(record);
        }

        // The e-mail given must be the user's: a temporary password is mailed, to be changed at the next login.
        private static IResult resetPassword(ServerData pData, string username, string cosEmail)
        {
            lock (pData)
            {
                ServerUser user = find(pData, username);
                if (user == null || !string.Equals(user.Email, cosEmail?.Trim(), StringComparison.OrdinalIgnoreCase))
                    return ServerHost.error("The e-mail address does not match the user's.");
                user.Password = newCode();
                user.MustChangePassword = true;
                Console.WriteLine("[mail to {0}] Your temporary password is {1}", user.Email, user.Password);
                RPCBuffer record = new RPCBuffer();
                record.writeStringField(true, "A temporary password was sent to " + user.Email + ".");
                return blob(record);
            }
        }

        // [s user] then [i question id, s answer] per question. The client ignores the answer, and
        // then asks for a change of password, which the server allows only after right answers.
        private static async Task<IResult> answerQuestions(ServerData pData, HttpRequest pRequest)
        {
            RPCBuffer request = await ServerHost.read(pRequest, false);
            lock (pData)
            {
                ServerUser user = find(pData, request.fieldAsString[0]);
                if (user == null)
                    return ServerHost.error("Unknown user.");
                bool right = user.SecurityAnswers.Count > 0;
                for (request.next(); !request.eof; request.next())
                {
                    ServerSecurityAnswer answer = user.SecurityAnswers.Find(a => a.QuestionId == request.fieldAsInt[0]);
                    right &= answer != null && string.Equals(answer.Answer.Trim(), request.fieldAsString[1].Trim(), StringComparison.OrdinalIgnoreCase);
                }
                user.SecurityQuestionsAnswered = right;
                return right ? ServerHost.send(ServerHost.ok()) : ServerHost.error("The answers are wrong.");
            }
        }

        // The identity provider's page: a form posted to LoginBySSO.
        private static string ssoPage(string pMessage) =>
            "<html><body><h1>Company sign-in</h1><p>" + WebUtility.HtmlEncode(pMessage) + "</p>" +
            "<form method=\"post\" action=\"LoginBySSO\"><input name=\"username\" placeholder=\"User\"/>" +
            "<input name=\"password\" type=\"password\" placeholder=\"Password\"/><input type=\"submit\" value=\"Sign in\"/></form></body></html>";

        // The form posted: back to the page with a wrong password; else cookie ts (the session) and mobileb (the login data, in base64) for the app.
        private static async Task<IResult> loginBySso(ServerHost pServer, HttpRequest pRequest)
        {
            IFormCollection form = await pRequest.ReadFormAsync();
            ServerUser user = find(pServer.Data, form["username"]);
            if (user == null || user.Password != form["password"])
                return Results.Redirect("login?message=" + Uri.EscapeDataString("Invalid user name or password."));
            RPCBuffer answer = pServer.loginAnswer(pRequest.HttpContext.Response, user);
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            answer.saveToStream(stream);
            pRequest.HttpContext.Response.Cookies.Append("mobileb", Convert.ToBase64String(stream.ToArray()).TrimEnd('='), new CookieOptions { Path = "/" });
            return Results.Content("<html><body><p>Signed in as " + WebUtility.HtmlEncode(user.FullName) + ".</p></body></html>", "text/html");
        }

        // After the single sign-on the app checks the class revisions, in its session.
        private static async Task<IResult> classRevisions(ServerHost pServer, HttpRequest pRequest)
        {
            if (pServer.find(pRequest) == null)
                return ServerHost.error("Session expired, please log in again.");
            RPCBuffer request = await ServerHost.read(pRequest, false);
            request.next();
            RPCBuffer answer = ServerHost.ok();
            ServerHost.writeRevisions(answer, request);
            return ServerHost.send(answer);
        }

        private static IResult blob(RPCBuffer pRecord)
        {
            RPCBuffer answer = ServerHost.ok();
            pRecord.saveToStream(answer.appendBlobField(true));
            return ServerHost.send(answer);
        }
    }

    // The second factor: its transaction is opened at login; the app sends the code typed, asks
    // which ways the user has, and asks for a new code by one of them.
    public class AuthenticationFactorClass : ServerClass
    {
        private static readonly string[] _ways = { "", "e-mail", "SMS", "push notification" };

        internal string SendCode(int pWay)
        {
            ServerUser user = Session.User;
            user.FactorCode = Accounts.newCode();
            user.FactorCodesSent++;
            Console.WriteLine("[{0} to {1}] Your code is {2}", _ways[pWay], user.User, user.FactorCode);
            return "Enter the code sent to you by " + _ways[pWay] + ".";
        }

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_VALIDATE_AUTHENTICATION_FACTOR: // [i code] -> [b right]
                    bool right = Session.User.FactorCode != null && pIn.fieldAsInt[0].ToString() == Session.User.FactorCode.TrimStart('0');
                    if (right)
                        Session.FactorPending = false;
                    reply.writeBoolField(true, right);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_ACTIVE_AUTHENTICATION_FACTOR: // -> [i way] per way
                    foreach (int way in Session.User.AuthFactors)
                        reply.writeIntField(true, way);
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SEND_AUTHENTICATION_FACTOR: // [i idUser, i way] -> [s message]
                    if (!Session.User.AuthFactors.Contains(pIn.fieldAsInt[1]))
                        throw new ServerError("This way of sending the code is not set up for you.");
                    reply.writeStringField(true, SendCode(pIn.fieldAsInt[1]));
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }
    }

    // The security questions: the list to choose from and the user's answers; saving replaces them.
    public class SecurityQuestionsClass : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            ServerUser user = Session.User;
            RPCBuffer reply = new RPCBuffer();
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_SECQUEST_CARREGAPERGUNTAS: // -> [i 0, i required], [i 1, i id, s text]..., [i 2, i answerId, i questionId, s text, s answer]...
                    reply.writeIntField(true, 0);
                    reply.writeIntField(false, Data.SecurityAnswersRequired);
                    foreach (ServerSecurityQuestion question in Data.SecurityQuestions)
                    {
                        reply.writeIntField(true, 1);
                        reply.writeIntField(false, question.Id);
                        reply.writeStringField(false, question.Text);
                    }
                    foreach (ServerSecurityAnswer answer in user.SecurityAnswers)
                    {
                        reply.writeIntField(true, 2);
                        reply.writeIntField(false, answer.Id);
                        reply.writeIntField(false, answer.QuestionId);
                        reply.writeStringField(false, Data.SecurityQuestions.Find(q => q.Id == answer.QuestionId)?.Text ?? "");
                        reply.writeStringField(false, answer.Answer);
                    }
                    return (pMsg, reply);
                case ApplicationRPCMessages.AM_SECQUEST_SALVARRESPOSTAS: // [i answerId, i questionId, s answer] per answer
                    List<ServerSecurityAnswer> answers = new List<ServerSecurityAnswer>();
                    for (; !pIn.eof && pIn.fieldCount >= 3; pIn.next())
                    {
                        if (Data.SecurityQuestions.Find(q => q.Id == pIn.fieldAsInt[1]) == null || string.IsNullOrWhiteSpace(pIn.fieldAsString[2]))
                            throw new ServerError("Choose a question and answer it.");
                        answers.Add(new ServerSecurityAnswer { Id = answers.Count + 1, QuestionId = pIn.fieldAsInt[1], Answer = pIn.fieldAsString[2].Trim() });
                    }
                    if (answers.Count < Data.SecurityAnswersRequired || answers.Select(a => a.QuestionId).Distinct().Count() != answers.Count)
                        throw new ServerError("Answer " + Data.SecurityAnswersRequired + " different questions.");
                    user.SecurityAnswers = answers;
                    return (pMsg, reply);
            }
            return Unknown(pMsg);
        }
    }

    // The privacy term: opened with opInsert, accepted with opAuthorize [i idUser].
    public class PrivacyTermClass : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case (uint)ValidOperation.opInsert:
                    return (pMsg, new RPCBuffer());
                case (uint)ValidOperation.opAuthorize:
                    if (pIn.fieldAsInt[0] != Session.User.IdUser)
                        throw new ServerError("The term can only be accepted by its user.");
                    Session.User.PrivacyTermAccepted = true;
                    return (pMsg, new RPCBuffer());
            }
            return Unknown(pMsg);
        }
    }
}
