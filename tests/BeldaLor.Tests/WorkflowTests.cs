/*
 * Tests the workflow screens against the server's WorkflowData. It covers a manager approving a
 * pending request by swipe, a manager opening and downloading an attachment of another request,
 * and an employee starting a new request through the wizard. Each test checks the screen text,
 * then reads the entry back with workflow.Entry, which yields the request's form and its field
 * row. This confirms status, decision and entered values on the server. The download test opens
 * the saved file with PdfSharpCore to check its title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using PdfSharpCore.Pdf.IO;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // Act on the workflow requests waiting for the user (PendingRequests); start one (AvailableWizards → WFWizard).
    [Collection("App")]
    public class WorkflowTests
    {
        [Fact]
        public async Task BrunoApprovesAnasChangeOfAddressFromTheListAndTheServerKeepsIt()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                WorkflowData workflow = server.Services.GetRequiredService<ServerHost>().Data.Workflow;
                await AppStartTests.login(app, "bruno", "bruno123");
                Assert.StartsWith("== PendingRequests", await AppStartTests.openFromMenu(app, "Pending requests"));
                // The list asserts run on the screen returned after Load more is tapped.
                string screen = await app.Run("tap \"Load more\"");
                Assert.Contains("1. Change Of Bank Details", screen);
                Assert.Contains("2. Change Of Address", screen);
                Assert.Contains("Carla Dias Rocha | Id: 5002", screen);
                Assert.Contains("3. Change Of Address", screen);
                Assert.Contains("Ana Paula Souza | Id: 5001", screen);

                // The swipe offers the approval; its remark is asked for, then the list is read again.
                await app.Run("swipe lstPendencias 3");
                Assert.Contains("ADD A REMARK FOR THIS ANSWER", await app.Run("tap \uF00C"));
                await app.Run("type edtRemark \"New address checked\"");
                await app.Run("tap Approve");
                // askRatingLater dismisses the rating prompt and returns the screen beneath it,
                // here the reloaded list.
                screen = await AppStartTests.askRatingLater(app);
                Assert.StartsWith("== PendingRequests", screen);
                // Two items remain and the answered one is gone from the list.
                Assert.Contains("lstPendencias: 2 items", screen);
                Assert.DoesNotContain("Id: 5001", screen);
                Dictionary<string, object> request = workflow.Entry(5001).row;
                // The stored row records the status, the chosen answer, the remark and the
                // approver's user name.
                Assert.Equal(("approved", "Approve", "New address checked", "bruno"), (request["status"], request["decision"], request["remarks"], request["decidedBy"]));
                // The other request stays pending, so only the swiped entry was answered.
                Assert.Equal("pending", workflow.Entry(5002).row["status"]);
            }
        }

        [Fact]
        public async Task BrunoOpensTheAttachmentsOfAnasChangeOfBankDetails()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                await AppStartTests.login(app, "bruno", "bruno123");
                await AppStartTests.openFromMenu(app, "Pending requests");
                await app.Run("tap \"Load more\"");
                Assert.StartsWith("== PendingRequestDetails", await app.Run("tap \"Change Of Bank Details\""));
                // The actions menu shows the attachment count before the list is opened.
                Assert.Contains("| 2 | Attachments", await app.Run("tap \"Other actions\""));
                string screen = await app.Run("tap Attachments");
                Assert.Contains("1. bank-statement.pdf | 12/07/2026 10:15:00 | Bank statement", screen);
                Assert.Contains("2. account-card.pdf | 12/07/2026 10:16:00 | Account card", screen);
                Assert.Contains("Statement of the new account | [LUC Download]", await app.Run("tap bank-statement.pdf"));
                await app.Run("tap \"LUC Download\"");
                // The download is saved under the device's data folder, in a fixed attachments
                // folder, with the name shown in the list.
                string file = Path.Combine(DeviceStandIn.DataFolder, "files", "Tallario_attachments", "bank-statement.pdf");
                // Opening the file and reading its title proves a readable PDF was written.
                Assert.Equal("Statement of the new account", PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly).Info.Title);
            }
        }

        [Fact]
        public async Task AnaStartsAChangeOfAddressThatThenWaitsForBruno()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                WorkflowData workflow = server.Services.GetRequiredService<ServerHost>().Data.Workflow;
                await AppStartTests.login(app, "ana", "ana123");
                Assert.Contains("1. Change of address | Form: 208", await AppStartTests.openFromMenu(app, "Workflow"));
                await app.Run("tap 1");
                // The form starts with every field shown as not provided.
                Assert.Contains("1. [self] | Street | Not provided", await AppStartTests.waitFor(app, "Street"));
                await app.Run("tap 1");
                await app.Run("type frame \"Rua Harmonia\"");
                await app.Run("tap OK");
                await app.Run("tap 2");
                await app.Run("type frame 45");
                await app.Run("tap OK");

                // The city is required: the wizard stays on the form until it is given.
                string alert = await app.Run("tap Next");
                // The alert text is cut from its marker, so the field name is matched in the alert
                // and not elsewhere on the screen.
                Assert.Contains("City", alert.Substring(alert.IndexOf("-- alert:")));
                // After OK the wizard is still on step 1.
                Assert.Contains("Step 1 of 2", await app.Run("answer OK"));
                await app.Run("tap 3");
                await app.Run("type frame \"São Paulo\"");
                await app.Run("tap OK");
                string screen = await app.Run("tap Next");
                Assert.Contains("Step 2 of 2", screen);
                Assert.Contains("3. City | ID: São Paulo", screen);
                await app.Run("tap Next");
                // Confirming shows the new request's id, 5004, which is then looked up on the
                // server.
                Assert.Contains("ID Lançamento = 5004", await app.Run("answer Sim"));
                Assert.StartsWith("== AvailableWizards", await app.Run("answer Fechar"));

                (WorkflowForm form, Dictionary<string, object> request) = workflow.Entry(5004);
                Assert.Equal(208, form.Id);
                // Values are stored under upper-case field names, the number as text, along with
                // the requester's employee id 101 and a pending status.
                Assert.Equal(("Rua Harmonia", "45", "São Paulo", 101, "pending"), (request["STREET"], request["NUMBER"], request["CITY"], request["requester"], request["status"]));
            }
        }
    }
}
