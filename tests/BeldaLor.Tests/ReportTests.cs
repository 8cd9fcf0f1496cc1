using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelneRix.Client;
using PelneRix.RemoteComponents.Dashboard;
using PelneRix.RemoteComponents.Report;
using PelneRix.RemoteComponents.SpoolManager;
using Xunit;

namespace BeldaLor.Tests
{
    // J24, J25 as the app's remote components see the server stand-in: a report run with a parameter
    // ends in the spool, downloads as a PDF made from it and is deleted; a run missing its required
    // parameter ends as an error; the employee's dashboards are listed.
    public class ReportTests
    {
        [Fact]
        public async Task AnaRunsAReportDownloadsItDeletesItAndSeesHerDashboards()
        {
            await using WebApplication app = ServerHost.Start(ServerHost.DefaultDataPath, out string url);
            ServerData data = app.Services.GetRequiredService<ServerHost>().Data;
            RPCClientWeb client = new RPCClientWeb((uri, cookies, proxy) => new HttpClientHandler { CookieContainer = cookies, UseCookies = true, Proxy = proxy, UseProxy = true, AutomaticDecompression = DecompressionMethods.None })
            {
                serverAddress = url, applicationName = "BeldaLor", version = "1.0"
            };
            Assert.True(await client.login("ana", "ana123", "", ""));

            foreach (object year in new object[] { 2025, null })
            {
                ReportRemote report = new ReportRemote(client, "ExecuteSingleReportsMobile", "", 501);
                Assert.Equal((true, ""), await report.initialize());
                Assert.Equal("Year", report.paramsData.getParam("Ano").caption);
                report.paramsData.getParam("Ano").informedValue = year;
                await report.execute();
            }
            Assert.Equal(2, data.ReportRuns.Count);

            SpoolManagerRemote spool = new SpoolManagerRemote(client, "");
            Assert.Equal((true, ""), await spool.initialize());
            await Task.Delay(data.ReportRunSeconds * 1000 + 500);
            Assert.Equal((true, ""), await spool.getReportList());
            PrintFileInfo[] files = spool.reportsAvailable.ToArray();
            Assert.Equal(3, files.Length);
            Assert.Equal(("Error", "Year is required."), (files[2].status, files[2].errorMessage));

            PrintFileInfo made = files[1];
            Assert.Equal(("Finished", FileType.tfPDF, 1), (made.status, made.type, made.pageCount));
            MemoryStream pdf = new MemoryStream();
            Assert.Equal((true, "application/pdf"), await spool.downloadReport(made, TargetConversion.tcNone, pdf, null));
            string text = Encoding.Latin1.GetString(pdf.ToArray());
            Assert.StartsWith("%PDF-1.4", text);
            Assert.Contains("(Year: 2025)", text);

            Assert.Equal((true, ""), await spool.deleteReport(made.fileName));
            Assert.DoesNotContain(data.Spool, f => f.FileName == made.fileName);
            Assert.False((await spool.deleteReport(made.fileName)).result);

            DashboardRemote dashboards = new DashboardRemote(client, "");
            Assert.Equal((true, ""), await dashboards.initialize());
            Assert.Equal(new[] { "My absences", "My overtime", "My pay history" }, dashboards.dashboards.Select(d => d.name));
        }
    }
}
