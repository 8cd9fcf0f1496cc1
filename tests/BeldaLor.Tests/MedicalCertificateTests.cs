using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // J21: send a medical certificate with its photo; the list then shows it as pending.
    [Collection("App")]
    public class MedicalCertificateTests
    {
        [Fact]
        public async Task AnaSendsACertificateWithItsPhotoAndTheListShowsItPending()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                List<Dictionary<string, object>> rows = server.Services.GetRequiredService<ServerHost>().Data.Providers["AtestadosMobileProvider"].Rows;
                await AppStartTests.login(app, "ana", "ana123");
                Console.Error.WriteLine("S1 " + await AppStartTests.openFromMenu(app, "Medical certificate"));
                Console.Error.WriteLine("S2 " + await AppStartTests.waitFor(app, "Dr. Paulo Reis"));
                Console.Error.WriteLine("S3 " + await app.Run("tap \"New certificate\""));
                Console.Error.WriteLine("S4 " + await AppStartTests.waitFor(app, "Doctor"));
                Console.Error.WriteLine("S5 " + await app.Run("tap 1"));
            }
        }
    }
}
