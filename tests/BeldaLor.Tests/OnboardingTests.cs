/*
 * Walks the onboarding area: reading the items of the groups until none is unread, signing up for
 * a training and cancelling, and checking in to a training by scanning a QR code. The data helper
 * reaches the server's onboarding store, so each step is checked against Unread, Status and
 * Signups as well as against the screen text. The QR test has ZXing render a code as raw pixels,
 * copies them into a SkiaSharp bitmap and saves it as a PNG. The host is told to hand that file to
 * the camera before the scan starts.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BeldaLor.Host;
using BeldaLor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace BeldaLor.Tests
{
    // Onboarding content (InformationsGroups, Informations), trainings (TrainingList) and
    // presence at a training by its QR code (MarkPresence).
    [Collection("App")]
    public class OnboardingTests
    {
        /// <summary>
        /// Resolves the store through the server's services on every call, so each assertion reads
        /// the data as it stands at that moment.
        /// </summary>
        private static ServerOnboarding data(WebApplication pServer) => pServer.Services.GetRequiredService<ServerHost>().Data.Onboarding;

        [Fact]
        public async Task AnaReadsAnItemOfAGroupAndTheServerKeepsItRead()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                Assert.Contains("Onboarding", await AppStartTests.login(app, "ana", "ana123"));
                // Employee 101 starts with three unread items; reading goes on until the count
                // reaches zero after the last group's item.
                Assert.Equal(3, data(server).Unread(101));
                string screen = await AppStartTests.openFromMenu(app, "Onboarding");
                Assert.Contains("4. \uf029 | Check in to a training", await AppStartTests.waitFor(app, "Check in to a training"));
                await app.Run("tap \"Welcome to the company\"");
                screen = await AppStartTests.waitFor(app, "Meet your team");
                Assert.Contains("1. About us | \uf111 | \uf054", screen);
                screen = await app.Run("tap \"About us\"");
                Assert.Contains("We have been making garden tools since 1987", screen);
                // Opening About us sets its status to 3 and brings the unread count from 3 down to
                // 2; the status code is only compared here.
                Assert.Equal((3, 2), (data(server).Status(101, 11), data(server).Unread(101)));
                Assert.Contains("PDF document, 1 page(s)", await app.Run("tap \"Employee handbook.pdf\""));
                await app.Run("back");
                screen = await app.Run("back");
                // Back on the group page, the read item has lost its middle glyph, while the
                // unread Our values still shows it.
                Assert.Contains("About us | \uf054", screen);
                Assert.Contains("2. Our values | \uf111 | \uf054", screen);
                screen = await app.Run("tap \"Meet your team\"");
                // Waiting for the second person makes sure the team list has finished loading
                // before the first row is checked.
                Assert.Contains("1. Bruno Costa | Sales manager", await AppStartTests.waitFor(app, "Carla Dias"));

                // Every item read, the home board's onboarding tile goes at the next login.
                await app.Run("back");
                // Our values' video: its web view shows the video's HTML, full screen while the phone is turned.
                string video = "web videoWv: <video controls width=\"100%\" src=\"our-values.mp4\"></video>";
                Assert.Contains(video, await app.Run("tap \"Our values\""));
                // One turn switches to the landscape page and a second returns to Informations;
                // both must show the same video HTML.
                screen = await app.Run("turn");
                Assert.Contains("== OnBoardingWebviewLandscape", screen);
                Assert.Contains(video, screen);
                screen = await app.Run("turn");
                Assert.Contains("== Informations", screen);
                Assert.Contains(video, screen);
                await app.Run("back");
                await app.Run("back");
                await app.Run("tap \"Your first week\"");
                await AppStartTests.waitFor(app, "First day checklist");
                await app.Run("tap \"First day checklist\"");
                // The last group's item brings the count to zero, and the next login's board
                // reflects this by dropping the onboarding tile.
                Assert.Equal(0, data(server).Unread(101));
                await app.Run("tap menu");
                await app.Run("tap btnExit");
                string board = await AppStartTests.login(app, "ana", "ana123");
                Assert.StartsWith("== MessageBoard", board);
                Assert.DoesNotContain("Onboarding", board);
            }
        }

        [Fact]
        public async Task AnaSignsUpForATrainingWithAJustificationThenCancels()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                await AppStartTests.login(app, "ana", "ana123");
                string screen = await AppStartTests.openFromMenu(app, "Training");
                screen = await AppStartTests.waitFor(app, "Spreadsheets for beginners");
                Assert.Contains("Workplace safety | AVAILABLE", screen);
                await app.Run("tap \"Workplace safety\"");
                await app.Run("tap \"Sign up\"");
                // An empty justification is refused with an alert, and the server records no
                // sign-up.
                Assert.Contains("Give a justification for your sign-up.", await app.Run("tap \"Send request\""));
                await app.Run("answer OK");
                Assert.DoesNotContain(data(server).Signups, s => s.EmployeeId == 101 && s.Training == 1);
                await app.Run("type frame \"I lift boxes in the warehouse.\"");
                Assert.Contains("Your sign-up request for Workplace safety was sent.", await app.Run("tap \"Send request\""));
                // The typed text must reach the server unchanged as the sign-up's justification.
                Assert.Equal("I lift boxes in the warehouse.", data(server).Signups.Find(s => s.EmployeeId == 101 && s.Training == 1).Justification);
                await AppStartTests.waitFor(app, "== TrainingList");
                screen = await app.Run("tap \"Signed up\"");
                Assert.Contains("Workplace safety | REGISTERED", screen);
                // The list also shows a training the employee was signed up for before the test,
                // with its time after the glyph.
                Assert.Contains("Customer service basics | REGISTERED | \uf017 | 20/01/2027 - 14:00", screen);
                await app.Run("tap \"Workplace safety\"");
                Assert.Contains("Do you want to cancel your participation?", await app.Run("tap \"Cancel participation\""));
                // Dismissing the question is no consent: the participation stays.
                await app.Run("back");
                Assert.Contains(data(server).Signups, s => s.EmployeeId == 101 && s.Training == 1);
                Assert.Contains("Do you want to cancel your participation?", await app.Run("tap \"Cancel participation\""));
                // Only Yes cancels: the sign-up is removed on the server, and the refreshed list
                // no longer shows the training.
                Assert.Contains("Your participation in Workplace safety was cancelled.", await app.Run("answer Yes"));
                Assert.DoesNotContain(data(server).Signups, s => s.EmployeeId == 101 && s.Training == 1);
                Assert.DoesNotContain("Workplace safety", await AppStartTests.waitFor(app, "== TrainingList"));
            }
        }

        [Fact]
        public async Task AnaChecksInToHerTrainingWithItsQrCode()
        {
            string qr = Path.Combine(AppStartTests.newDataFolder(), "class.png");
            // ZXing's pixel writer returns raw pixel bytes rather than an image file, so they are
            // wrapped in a bitmap and encoded below.
            PixelData pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 240, Height = 240 } }
                .Write("{\"i\":502,\"n\":\"Customer service basics\"}");
            // The bitmap takes its size from the writer's output and uses the BGRA byte layout
            // that the writer's four bytes per pixel are copied into.
            using (SKBitmap bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888)))
            using (FileStream file = File.Create(qr))
            {
                // Copies the whole buffer into the bitmap's native pixel memory; its length is
                // width times height times four, 230400 bytes for 240 by 240.
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                // Written before the server starts, so the file already exists when the host is
                // pointed at it.
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Onboarding");
                await AppStartTests.waitFor(app, "Check in to a training");
                // The picture the camera will see is named first: a scanner looking at nothing keeps the host busy.
                await app.Run("file " + qr);
                // The camera is asked for unless an earlier walk in this process allowed it.
                if ((await app.Run("tap \"Check in to a training\"")).Contains("[Allow]"))
                    await app.Run("answer Allow");
                // The check-in ends with a confirmation naming the training from the code, and the
                // server then has the employee present on training 2.
                string screen = await AppStartTests.waitFor(app, "Attendance confirmed for Customer service basics.");
                Assert.Contains("Attendance confirmed for Customer service basics.", screen);
                Assert.True(data(server).Signups.Find(s => s.EmployeeId == 101 && s.Training == 2).Present);
            }
        }
    }
}
