// Stand-in for the HR server's reports and BI dashboards (not to be had): the report definitions
// and dashboards of data.json ("reports", "dashboards"), the report runs (ExecuteSingleReportsMobile,
// followed through RunningObjects), the user's finished files (PrintManager's spool, "spool"),
// which rptDownload hands out as text or PDF made from the parameters given, the dashboard
// list (QueryDashboardProvider) and a dashboard's page (MobileDashBoard.aspx, with its figures).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Http;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;
using PelneRix.RPCMessages;

namespace BeldaLor.Server
{
    // A parameter the report asks for (RemoteParamStorage's definition record).
    public class ServerReportParameter
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public RPCFieldType Type { get; set; } = RPCFieldType.dtString;
        public bool Required { get; set; }
        public string Hint { get; set; } = "";
    }

    public class ServerReport
    {
        public int Id { get; set; }
        public string Title { get; set; }
        // "pdf" or "txt": the kind of file a run leaves in the spool.
        public string Format { get; set; } = "txt";
        public List<ServerReportParameter> Parameters { get; set; } = new List<ServerReportParameter>();
        // The report's body, after the heading and the parameters given.
        public List<string> Lines { get; set; } = new List<string>();
    }

    // A run of a report: running until Finish, then it leaves a spool file.
    public class ServerReportRun
    {
        public uint Handle { get; set; }
        public string User { get; set; }
        public int ReportId { get; set; }
        public DateTime Start { get; set; }
        public DateTime Finish { get; set; }
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
    }

    // A file in the user's spool (PrintFileInfo).
    public class ServerSpoolFile
    {
        public string User { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
        public string Status { get; set; } = "Finished";
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Error { get; set; } = "";
        public bool DownloadAllowed { get; set; } = true;
        public List<string> Lines { get; set; } = new List<string>();

        public bool IsPdf => FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
        public int Pages => Error.Length > 0 ? 0 : Math.Max(1, (Lines.Count + ReportFiles.LINES_PER_PAGE - 1) / ReportFiles.LINES_PER_PAGE);
    }

    public class ServerDashboard
    {
        public int Id { get; set; }
        public string Name { get; set; }
        // Shown in the manager's context (the team's dashboards), not the employee's.
        public bool Manager { get; set; }
        // The lines its page shows, by user.
        public Dictionary<string, List<string>> Figures { get; set; } = new Dictionary<string, List<string>>();
    }

    // ExecuteSingleReportsMobile: the parameters of one report, then its run (AM_PROCESS_EXECUTE).
    public class ReportExecutorClass : ServerClass
    {
        private ServerReport _report;

        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case ApplicationRPCMessages.AM_REPORT_INTERFACE_WEB: // [i 0, b false]
                    return (pMsg, new RPCBuffer());
                case ApplicationRPCMessages.AM_REPORT_GET_PARAMS: // [i reportId, i emp, i 0] [s ""]
                    _report = Data.Reports.Find(r => r.Id == pIn.fieldAsInt[0]) ?? throw new ServerError("Unknown report " + pIn.fieldAsInt[0]);
                    return (pMsg, definitions(_report));
                case ApplicationRPCMessages.AM_PROCESS_EXECUTE: // per parameter [s name, value, i type, i origin, s caption, b hasValue]
                    if (_report == null)
                        throw new ServerError("No report chosen");
                    ServerReportRun run = new ServerReportRun { Handle = ReportFiles.NewHandle(), User = Session.User.User, ReportId = _report.Id, Start = DateTime.Now };
                    run.Finish = run.Start.AddSeconds(Data.ReportRunSeconds);
                    foreach (RPCRecord value in pIn)
                        if (value[5].asBoolean)
                            run.Values[value[0].asString] = value[1].fieldType == RPCFieldType.dtDate || value[1].fieldType == RPCFieldType.dtDateTime ? value[1].asDateTime.ToString("yyyy-MM-dd") : value[1].asString;
                    Data.ReportRuns.Add(run);
                    return (pMsg, new RPCBuffer());
            }
            return Unknown(pMsg);
        }

        // One definition record of 23 fields per parameter (RemoteParamStorage.appendFromBuffer).
        private static RPCBuffer definitions(ServerReport pReport)
        {
            RPCBuffer buffer = new RPCBuffer();
            foreach (ServerReportParameter p in pReport.Parameters)
            {
                buffer.writeStringField(true, p.Caption);
                buffer.writeIntField(false, (int)p.Type);
                buffer.writeIntField(false, 1); // a report variable
                buffer.writeStringField(false, p.Name);
                buffer.writeIntField(false, 0); // equal
                buffer.writeStringField(false, ""); // no default
                buffer.writeStringField(false, ""); // no lookup class
                buffer.writeStringField(false, ""); // no value list
                buffer.writeBoolField(false, false);
                buffer.writeBoolField(false, false);
                buffer.writeBoolField(false, !p.Required);
                buffer.writeStringField(false, ""); // no mask
                buffer.writeIntField(false, 0);
                buffer.writeStringField(false, "");
                buffer.writeStringField(false, "");
                buffer.writeIntField(false, 0);
                buffer.writeIntField(false, 0);
                buffer.writeStringField(false, p.Hint);
                buffer.writeIntField(false, 0);
                buffer.writeBoolField(false, p.Required);
                buffer.writeBoolField(false, false);
                buffer.writeBoolField(false, true);
                buffer.writeBoolField(false, true); // visible
            }
            return buffer;
        }
    }

    // RunningObjects: the user's report runs still going.
    public class RunningObjectsClass : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            if (pMsg != GlobalRPCMessages.UM_GET_RUNNING_OBJECTS) // [b skipNoMonitor, b skipClosed]
                return Unknown(pMsg);
            ReportFiles.FinishRuns(Data);
            RPCBuffer buffer = new RPCBuffer();
            foreach (ServerReportRun run in Data.ReportRuns.Where(r => r.User == Session.User.User))
            {
                ServerReport report = Data.Reports.Find(r => r.Id == run.ReportId);
                int percent = (int)Math.Min(99, 100 * (DateTime.Now - run.Start).TotalSeconds / Math.Max(1, Data.ReportRunSeconds));
                buffer.writeStringField(true, report.Title);
                buffer.writeDateTimeField(false, run.Start);
                buffer.writeDateTimeField(false, DateTime.Now);
                buffer.writeByteField(false, 0); // psRunning
                buffer.writeIntField(false, percent);
                buffer.writeStringField(false, "Generating");
                buffer.writeBoolField(false, true);
                buffer.writeStringField(false, "");
                buffer.writeCardinalField(false, run.Handle);
                buffer.writeByteField(false, 4); // ptReport
                buffer.writeIntField(false, 0);
                buffer.writeIntField(false, percent);
                buffer.writeStringField(false, "");
            }
            return (GlobalRPCMessages.UM_GET_RUNNING_OBJECTS_RESULT, buffer);
        }
    }

    // PrintManager: the user's spool, listed and deleted.
    public class PrintManagerClass : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case GlobalRPCMessages.UM_PRINTERS_GET_USERS_DIRECTORIES:
                    return (GlobalRPCMessages.UM_PRINTERS_DIRLIST_REQUEST, new RPCBuffer());
                case GlobalRPCMessages.UM_PRINTERS_GET_USERS_REPORTS: // [s userName]
                    ReportFiles.FinishRuns(Data);
                    RPCBuffer buffer = new RPCBuffer();
                    foreach (ServerSpoolFile file in Data.Spool.Where(f => string.Equals(f.User, pIn.fieldAsString[0], StringComparison.OrdinalIgnoreCase)))
                    {
                        buffer.writeStringField(true, file.FileName);
                        buffer.writeStringField(false, file.Title);
                        buffer.writeStringField(false, file.Status);
                        buffer.writeDateTimeField(false, file.Start);
                        buffer.writeDateTimeField(false, file.End);
                        buffer.writeDateTimeField(false, DateTime.MinValue);
                        buffer.writeDateTimeField(false, DateTime.MinValue);
                        buffer.writeIntField(false, file.Pages);
                        buffer.writeByteField(false, 0);
                        buffer.writeIntField(false, file.IsPdf ? 3 : 2); // tfPDF, tfTXT
                        buffer.writeStringField(false, file.Error);
                        buffer.writeBoolField(false, false);
                        buffer.writeBoolField(false, file.DownloadAllowed);
                    }
                    return (GlobalRPCMessages.UM_PRINTERS_REPORTLIST_REQUEST, buffer);
                case GlobalRPCMessages.UM_PRINTERS_DELETE_USER_REPORT: // [s fileName]
                    if (Data.Spool.RemoveAll(f => f.User == Session.User.User && f.FileName == pIn.fieldAsString[0]) == 0)
                        throw new ServerError("No report file " + pIn.fieldAsString[0]);
                    return (pMsg, new RPCBuffer());
            }
            return Unknown(pMsg);
        }
    }

    // QueryDashboardProvider: the dashboards of the employee's context ("") or the manager's.
    // Also the home message board's messages (MessageBoardClasses.cs): one server class.
    public partial class DashboardProviderClass : ServerClass
    {
        public override (uint, RPCBuffer) Exec(uint pMsg, RPCBuffer pIn)
        {
            switch (pMsg)
            {
                case (uint)MessageType.initialize:
                    return (pMsg, new RPCBuffer());
                case (uint)MessageType.configuration:
                case RemoteMessageName.getColunas: // the home board's dashboard list, the same [i id, s name]
                    bool manager = !string.IsNullOrEmpty(Context);
                    RPCBuffer buffer = new RPCBuffer();
                    if (!manager || Session.User.IsManager)
                        foreach (ServerDashboard dashboard in Data.Dashboards.Where(d => d.Manager == manager))
                        {
                            buffer.writeIntField(true, dashboard.Id);
                            buffer.writeStringField(false, dashboard.Name);
                        }
                    return (pMsg, buffer);
            }
            return execBoard(pMsg, pIn);
        }

        // DashboardWebView's page: dashboard id of the context's list, for the session SessionID names.
        internal static IResult DashboardPage(ServerHost pServer, HttpRequest pRequest)
        {
            Session session = pServer.findBySessionId(pRequest.Query["SessionID"]);
            bool manager = !string.IsNullOrEmpty(pRequest.Query["ConnectionContext"]);
            ServerDashboard dashboard = session == null || manager && !session.User.IsManager ? null
                : pServer.Data.Dashboards.Find(d => d.Manager == manager && d.Id.ToString() == pRequest.Query["id"]);
            if (dashboard == null)
                return ServerHost.webPage("<p>Refused: unknown session or dashboard.</p>", StatusCodes.Status403Forbidden);
            dashboard.Figures.TryGetValue(session.User.User, out List<string> figures);
            return ServerHost.webPage("<h1>" + WebUtility.HtmlEncode(dashboard.Name) + "</h1><h2>" + WebUtility.HtmlEncode(session.User.FullName) + "</h2>"
                + string.Concat((figures ?? new List<string> { "No figures yet." }).Select(f => "<p>" + WebUtility.HtmlEncode(f) + "</p>")));
        }
    }

    public static class ReportFiles
    {
        public const int LINES_PER_PAGE = 50;
        private static int _lastHandle = 5000;

        public static uint NewHandle() => (uint)Interlocked.Increment(ref _lastHandle);

        // The runs whose time has come leave their file in the spool: the report made from the
        // values given, or an error naming the first required parameter left empty.
        public static void FinishRuns(ServerData pData)
        {
            foreach (ServerReportRun run in pData.ReportRuns.Where(r => r.Finish <= DateTime.Now).ToList())
            {
                pData.ReportRuns.Remove(run);
                ServerReport report = pData.Reports.Find(r => r.Id == run.ReportId);
                ServerUser user = pData.Users.Find(u => u.User == run.User);
                ServerSpoolFile file = new ServerSpoolFile
                {
                    User = run.User, Title = report.Title, Start = run.Start, End = DateTime.Now,
                    FileName = string.Format("{0}_{1}_{2}.{3}", run.User, report.Id, run.Handle, report.Format)
                };
                ServerReportParameter missing = report.Parameters.Find(p => p.Required && !run.Values.ContainsKey(p.Name));
                if (missing != null)
                {
                    file.Status = "Error";
                    file.Error = missing.Caption + " is required.";
                }
                else
                {
                    file.Lines.Add(report.Title);
                    file.Lines.Add(string.Format("{0} ({1}), {2}", user.FullName, user.EmployeeId, user.JobTitle));
                    file.Lines.Add("Generated " + file.End.ToString("yyyy-MM-dd HH:mm"));
                    foreach (ServerReportParameter p in report.Parameters)
                        file.Lines.Add(p.Caption + ": " + (run.Values.TryGetValue(p.Name, out string value) ? value : "-"));
                    file.Lines.Add("");
                    file.Lines.AddRange(report.Lines);
                }
                pData.Spool.Add(file);
            }
        }

        // rptDownload [c downloaderHandle, s file, y target, y type]: the file's bytes as they are.
        public static IResult Download(HttpResponse pResponse, Session pSession, ServerData pData, RPCBuffer pRequest)
        {
            ServerSpoolFile file = pData.Spool.Find(f => f.User == pSession.User.User && f.FileName == pRequest.fieldAsString[1]);
            if (file == null || file.Error.Length > 0 || !file.DownloadAllowed)
                return null;
            byte[] bytes = file.IsPdf ? Pdf(file.Lines) : Encoding.UTF8.GetBytes(string.Join("\n", file.Lines) + "\n");
            pResponse.Headers["Original-Length"] = bytes.Length.ToString();
            pResponse.Headers["Content-compressed"] = "false";
            return Results.Bytes(bytes, file.IsPdf ? "application/pdf" : "text/plain");
        }

        // A plain PDF (PdfSharpCore): LINES_PER_PAGE lines a page, with its title when one is given.
        public static byte[] Pdf(List<string> pLines, string pTitle = null)
        {
            PdfDocument document = new PdfDocument();
            document.Info.Title = pTitle ?? "";
            // Unpacked and in WinAnsi, a line stands in the file as the text it reads.
            document.Options.CompressContentStreams = false;
            XFont font = new XFont("DejaVu Sans", 10, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            for (int i = 0; i < Math.Max(1, pLines.Count); i += LINES_PER_PAGE)
            {
                XGraphics gfx = XGraphics.FromPdfPage(document.AddPage());
                for (int j = i; j < Math.Min(pLines.Count, i + LINES_PER_PAGE); j++)
                    gfx.DrawString(pLines[j], font, XBrushes.Black, new XPoint(50, 50 + 14 * (j - i)));
            }
            MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }
}
