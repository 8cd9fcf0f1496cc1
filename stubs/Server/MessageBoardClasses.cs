// Stand-in for what the HR server gives for the home page (not to be had): the message board
// (class QueryDashboardProvider, as MessageBoardRemote reads it) with its notices, their icons and
// the read receipts, kept in data.json under "messageBoard", and the count of the onboarding items
// not yet read (OnboardingClasses.cs). The board's dashboards are those of ReportClasses.cs; its
// hours-bank portlet is TimesheetMobile's. Also the chatbot's page (mainMobileChatBot.html) that
// the board's chatbot icon opens.
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Http;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;

namespace BeldaLor.Server
{
    public class ServerMessageBoard
    {
        public List<ServerNoticeIcon> Icons { get; set; } = new List<ServerNoticeIcon>();
        public List<ServerNotice> Notices { get; set; } = new List<ServerNotice>();
    }

    // The icon (a glyph of the icon font) for a structure level; level 0 is the fallback.
    public class ServerNoticeIcon
    {
        public int Level { get; set; }
        public string Icon { get; set; }
    }

    public class ServerNotice
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        // The company asks each reader to confirm reading it.
        public bool ReadReceipt { get; set; }
        public int Level { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string HtmlText { get; set; }
        // Object 90 with a report id in Parameter: the notice runs that report.
        public int LinkedObject { get; set; }
        public string Parameter { get; set; } = "";
        public string ObjectName { get; set; } = "";
        public int Type { get; set; }
        public string Link { get; set; } = "";
        // The users (idUser) who confirmed reading it.
        public List<int> ReadBy { get; set; } = new List<int>();
    }

    // The board's messages of QueryDashboardProvider (its dashboards: ReportClasses.cs).
    public partial class DashboardProviderClass
    {
        // ChatBotMain's page, for the session its SessionID cookie names.
        internal static IResult ChatBotPage(ServerHost pServer, HttpRequest pRequest)
        {
            Session session = pServer.findBySessionId(pRequest.Cookies["SessionID"]);
            if (session == null)
                return ServerHost.webPage("<p>Refused: no session.</p>", StatusCodes.Status403Forbidden);
            return ServerHost.webPage("<h1>Company assistant</h1><p>Hello, " + WebUtility.HtmlEncode(session.User.FullName) + ". How can I help you?</p>");
        }

        private (uint, RPCBuffer) execBoard(uint pMsg, RPCBuffer pIn)
        {
            ServerMessageBoard board = Data.MessageBoard ?? new ServerMessageBoard();
            RPCBuffer answer = new RPCBuffer();
            switch (pMsg)
            {
                case RemoteMessageName.getMuralAvisos: // read by the client as the icon table [i level, s icon]
                    foreach (ServerNoticeIcon icon in board.Icons)
                    {
                        answer.writeIntField(true, icon.Level);
                        answer.writeStringField(false, icon.Icon);
                    }
                    return (pMsg, answer);
                case RemoteMessageName.setParametros: // [b, b]: read by the client as the notices
                    foreach (ServerNotice notice in board.Notices)
                        writeNotice(answer, notice);
                    return (pMsg, answer);
                case RemoteMessageName.getOnboardingQty:
                    answer.writeIntField(true, Data.Onboarding.Unread(Session.User.EmployeeId));
                    return (pMsg, answer);
                case RemoteMessageName.setMarcarLeituraMural: // [i cdiMural]
                    ServerNotice read = board.Notices.Find(n => n.Id == pIn.fieldAsInt[0]) ?? throw new ServerError("Unknown notice " + pIn.fieldAsInt[0]);
                    if (!read.ReadBy.Contains(Session.User.IdUser))
                        read.ReadBy.Add(Session.User.IdUser);
                    return (pMsg, answer);
            }
            return Unknown(pMsg);
        }

        // In the order of MessageBoardRemote.initializeRecordsBuffer; a receipt is asked for only
        // until this user has sent it.
        private void writeNotice(RPCBuffer pBuffer, ServerNotice pNotice)
        {
            pBuffer.writeIntField(true, pNotice.Id);
            pBuffer.writeByteArrayField(false, new byte[0]); // no picture
            pBuffer.writeDateTimeField(false, pNotice.Date);
            pBuffer.writeBoolField(false, pNotice.ReadReceipt && !pNotice.ReadBy.Contains(Session.User.IdUser));
            pBuffer.writeIntField(false, pNotice.Level);
            pBuffer.writeStringField(false, pNotice.Title);
            pBuffer.writeStringField(false, pNotice.Text);
            pBuffer.writeIntField(false, pNotice.LinkedObject);
            pBuffer.writeStringField(false, pNotice.Parameter);
            pBuffer.writeStringField(false, pNotice.ObjectName);
            pBuffer.writeBoolField(false, false);
            pBuffer.writeIntField(false, pNotice.Type);
            pBuffer.writeStringField(false, pNotice.Link);
            pBuffer.writeStringField(false, "");
            pBuffer.writeIntField(false, pNotice.Id);
            pBuffer.writeStringField(false, pNotice.HtmlText ?? pNotice.Text);
        }
    }
}
