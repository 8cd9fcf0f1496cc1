/*
 * Opens the employee's profile from the menu header and files a change request for the personal
 * mobile and the photo. It then checks that the server holds the request as pending and leaves the
 * employee's record unchanged. The local function reads the request row for employee 101 from the
 * provider's rows on every call, so each assertion sees the latest state. The photo is written
 * from the embedded base64 into a fresh data folder and handed to the host before the image picker
 * is tapped.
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
    // My profile (PersonalInfo, from the menu's header) and a change request of my data
    // (PersonalInfoUpdate on the provider AlteraDadosMobile), which waits for approval.
    [Collection("App")]
    public class PersonalDataTests
    {
        // A green 8x8 PNG: the photo the phone picks.
        private const string PHOTO = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR4nGPgOsGFFTEMLQkAfgM3AQo17dQAAAAASUVORK5CYII=";

        [Fact]
        public async Task AnaSeesHerDataAndAsksForANewMobileAndPhotoThatWaitForApproval()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                ServerData data = server.Services.GetRequiredService<ServerHost>().Data;
                // Equals compares the boxed CONTRATADO value with 101 by value, where == on object
                // would compare references; Find returns null when no row matches.
                Dictionary<string, object> ana() => data.Providers["AlteraDadosMobile"].Rows.Find(r => Equals(r["CONTRATADO"], 101));
                string photo = Path.Combine(AppStartTests.newDataFolder(), "me.png");
                File.WriteAllBytes(photo, Convert.FromBase64String(PHOTO));
                await AppStartTests.login(app, "ana", "ana123");

                await app.Run("tap menu");
                await app.Run("tap employeeInformationItem");
                await app.Run("back");
                string screen = await AppStartTests.waitFor(app, "Hired on");
                Assert.StartsWith("== PersonalInfo", screen);
                Assert.Contains("1. Employee number | 101", screen);
                Assert.Contains("8. Corporate mobile | 955501010", screen);

                await app.Run("tap \"Request update\"");
                screen = await AppStartTests.waitFor(app, "Address");
                Assert.Contains("2. [self] | Personal mobile | 987654321", screen);
                Assert.Contains("4. [self] | Photo | No photo", screen);
                // Rows are tapped by number: 2 is the personal mobile and 4 the photo, as the list
                // above shows.
                await app.Run("tap 2");
                await app.Run("type frame 912345678");
                await app.Run("tap OK");
                await app.Run("tap 4");
                // The file is named before the picker opens, so tapping Select an image receives
                // it.
                await app.Run("file " + photo);
                await app.Run("tap \"Select an image\"");
                Assert.Contains("Photo | Photo provided", await app.Run("tap OK"));
                Assert.Contains("Your request will be sent", await app.Run("tap \"Save changes\""));
                Assert.Contains("Request sent successfully.", await app.Run("answer OK"));
                await AppStartTests.askRatingLater(app);

                // The server keeps the request as pending; the data shown stays as it was.
                Assert.Equal(("Pending", "912345678"), (ana()["STATUS"], ana()["CON_NusTelefoneCelular"]));
                // The stored photo begins with the JPEG start-of-image marker, not with the PNG
                // bytes that were picked.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, ((byte[])ana()["CON_DsbFoto"])[..2]);
                // The employee's own record keeps its old corporate mobile, since nothing has been
                // approved.
                Assert.Equal("955501010", data.People.Employees.Find(p => p.Id == 101).Fields["COE_NusTelefoneCelularCorp"]);
                await app.Run("tap \"Request update\"");
                screen = await AppStartTests.waitFor(app, "Address");
                // Reopening the request form shows the pending values, not the old ones.
                Assert.Contains("Personal mobile | 912345678", screen);
                Assert.Contains("Photo | Photo provided", screen);
            }
        }
    }
}
