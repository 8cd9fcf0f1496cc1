/*
 * Runs two signing flows against a started server and checks the server's in-memory document data
 * afterwards. The first test fixes the device location and lets the user refuse, then grant,
 * location access. It then signs a pending document and checks both the stored document and the
 * reordered list. The second test stores a signature image picked from a file and deletes it.
 * Tests in the "App" collection run one at a time, so the static DeviceStandIn location can be set
 * and cleared without another test seeing it.
 */
using System;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xunit;

namespace BeldaLor.Tests
{
    // Read and sign a digital document; store the signature image.
    [Collection("App")]
    public class DigitalDocumentTests
    {
        [Fact]
        public async Task AnaSignsADocumentWithHerNameWhereSheIsAndTheListShowsItSigned()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                try
                {
                    // The server's document data is held before any step so the stored documents
                    // can be read directly once the app has signed.
                    DigitalDocumentData data = server.Services.GetRequiredService<ServerHost>().Data.DigitalDocuments;
                    DeviceStandIn.Location = new Location(-23.5616, -46.6561);
                    // The home board's Signatures tile counts her pending documents and opens them.
                    Assert.Contains("Signature\n  2\n", (await AppStartTests.login(app, "ana", "ana123")).Replace("\r", ""));
                    Assert.StartsWith("== DigitalDocumentList", await app.Run("tap Signature"));
                    string screen = (await AppStartTests.waitFor(app, "Employment contract")).Replace("\r", "");
                    // Pending documents come first, then signed ones, numbered across both groups:
                    // two pending and one signed give 3 items.
                    Assert.Matches(@"list lstDigitalDocumentList: 3 items\n  PENDING SIGNATURE\n  1\. Home office agreement \|.*\n  2\. Code of conduct 2027 \|.*\n  SIGNED\n  3\. Employment contract \|", screen);

                    await app.Run("tap \"Employment contract\"");
                    Assert.Contains("PDF document, 1 page(s)", await app.Run("tap View"));
                    await app.Run("back");

                    // Without the location the document cannot be signed.
                    await app.Run("tap \"Home office agreement\"");
                    await app.Run("tap Sign");
                    // Denying the location permission shows this message; after OK the sign button
                    // stays disabled.
                    Assert.Contains("To sign documents, allow the app to use your location.", await app.Run("answer Deny"));
                    Assert.Contains("(btnDoSign) (disabled)", await app.Run("answer OK"));
                    await app.Run("back");

                    await app.Run("tap \"Home office agreement\"");
                    await app.Run("tap Sign");
                    await app.Run("answer Allow");
                    // The sign button's screen shows the user's full name, which is the signature
                    // text checked on the server below.
                    Assert.Contains("Ana Paula Souza", await app.Run("tap btnDoSign"));
                    Assert.Contains("The document has been signed", await app.Run("tap Sign"));
                    ServerDocument document = data.Documents.Find(d => d.Id == 701);
                    // Longitude comes before latitude in this tuple, matching the order of the
                    // document fields listed on the right.
                    Assert.Equal((4, 1, "Ana Paula Souza", -46.6561, -23.5616), (document.Status, document.SignatureType, document.SignatureText, document.Longitude, document.Latitude));

                    await app.Run("tap Close");
                    await AppStartTests.openFromMenu(app, "Documents");
                    screen = (await AppStartTests.waitFor(app, "Employment contract")).Replace("\r", "");
                    // The newly signed document moves into the signed group above the one signed
                    // before, leaving one pending.
                    Assert.Matches(@"PENDING SIGNATURE\n  1\. Code of conduct 2027 \|.*\n  SIGNED\n  2\. Home office agreement \|.*\n  3\. Employment contract \|", screen);
                    // The signing date is checked against today in month/day/year form.
                    Assert.Matches(@"2\. Home office agreement \|.*\| Signed on \| " + DateTime.Today.ToString("MM/dd/yyyy"), await app.Run("tap \"Home office agreement\""));
                }
                finally
                {
                    DeviceStandIn.Location = null;
                }
            }
        }

        [Fact]
        public async Task AnaStoresHerSignatureImageFromAPictureAndDeletesIt()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                DigitalDocumentData data = server.Services.GetRequiredService<ServerHost>().Data.DigitalDocuments;
                string picture = System.IO.Path.Combine(AppStartTests.newDataFolder(), "signature.png");
                // The picture is written into a fresh data folder, and the "file" command then
                // queues it for the image picker.
                System.IO.File.WriteAllBytes(picture, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Settings");
                Assert.Contains("NO STORED SIGNATURE", await app.Run("tap btnStoreSignature"));

                await app.Run("file " + picture);
                await app.Run("tap \"ADD SIGNATURE\"");
                string screen = await app.Run("tap \"Select an image\"");
                ServerSignatureImage stored = Assert.Single(data.Signatures);
                Assert.Equal(101, stored.EmployeeId);
                // The stored image starts with the JPEG start marker, and the screen shows the
                // date it was stored.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, stored.Image[..2]);
                Assert.Contains("STORED SIGNATURE\nCaptured on " + stored.Stored.ToString("MM/dd/yyyy"), screen.Replace("\r", ""));

                await app.Run("tap Delete");
                Assert.Contains("NO STORED SIGNATURE", await app.Run("answer Delete"));
                Assert.Empty(data.Signatures);
            }
        }
    }
}
