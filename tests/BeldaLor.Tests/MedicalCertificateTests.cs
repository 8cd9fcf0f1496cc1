/*
 * Sends a medical certificate through the app's form and checks the row that the server's provider
 * keeps. The form is filled in, refused once for lack of a doctor, completed and sent. The list
 * and the reopened certificate then show the saved values. The provider's row list is held before
 * the steps so the sent row can be found by its doctor's name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // Send a medical certificate with its photo; the list then shows it as pending.
    [Collection("App")]
    public class MedicalCertificateTests
    {
        [Fact]
        public async Task AnaSendsACertificateWithItsPhotoAndTheListShowsIt()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                List<Dictionary<string, object>> rows = server.Services.GetRequiredService<ServerHost>().Data.Providers["AtestadosMobileProvider"].Rows;
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Medical certificate");
                string screen = await AppStartTests.waitFor(app, "Dr. Paulo Reis");
                // Dates show month first: the 2026-12-10 date entered below later appears as
                // 12/10/2026, so this entry is dated October 6.
                Assert.Contains("1. 10/06/2026 | Dr. Paulo Reis", screen);
                Assert.Contains("MY CERTIFICATES", screen);
                Assert.DoesNotContain("Não há atestados", screen);
                await app.Run("tap \"New certificate\"");
                await AppStartTests.waitFor(app, "Doctor");
                await app.Run("tap Date");
                // The "frame" commands fill the dialog that the preceding tap opened, and OK
                // closes it.
                await app.Run("date frame 2026-12-10");
                await app.Run("tap \"Days off\"");
                await app.Run("type frame 3");
                await app.Run("tap OK");

                // Without a photo the page offers none to send; the doctor left out, the server refuses it.
                Assert.Contains("Select an image", await app.Run("tap Next"));
                Assert.DoesNotContain("[Send]", await app.Run("back"));
                string picture = Path.Combine(AppStartTests.newDataFolder(), "certificate.png");
                File.WriteAllBytes(picture, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
                await app.Run("file " + picture);
                await app.Run("tap \"ATTACH CERTIFICATE\"");
                await app.Run("tap \"Select an image\"");
                // With the photo attached but no doctor given, sending is refused with this
                // message.
                Assert.Contains("Doctor is required.", await app.Run("tap Send"));
                await app.Run("answer OK");
                await app.Run("back");
                await app.Run("tap Doctor");
                await app.Run("type frame \"Dr. Lia Prado\"");
                await app.Run("tap OK");
                // The photo sent before is the new certificate's still.
                await app.Run("tap Next");
                Assert.Contains("Certificate sent successfully.", await app.Run("tap Send"));
                Dictionary<string, object> sent = rows.Find(r => Equals(r["DssMedicoNome"], "Dr. Lia Prado"));
                // The photo as the phone sends it: a JPEG.
                Assert.Equal((101, new DateTime(2026, 12, 10), 3, 1, "/9j/"), (sent["CON_CdiContratado"], sent["DtdAtestado"], sent["QtdDiasAfastamento"], sent["STATUS"], ((string)sent["PHOTO"]).Substring(0, 4)));
                // The list grows to two items, and the new certificate comes first.
                Assert.Contains("1. 12/10/2026 | Dr. Lia Prado", await AppStartTests.waitFor(app, "2 items"));
                // Reopened, the certificate shows what was kept.
                await app.Run("tap 1");
                screen = await AppStartTests.waitFor(app, "Doctor");
                Assert.Contains("Days off | 3", screen);
                Assert.Contains("Doctor | Dr. Lia Prado", screen);
            }
        }
    }
}
