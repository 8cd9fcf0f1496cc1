/*
 * Sends messages to the ombudsman from the settings screen and checks the server's stored list
 * after each attempt. The first attempt has a subject but no text: it must be refused with an
 * alert, and nothing is stored. The second, with text, is stored under the user's login and
 * subject. The third, with the anonymity switch on, is stored with an empty sender and an empty
 * subject.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaLor.Server;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BeldaLor.Tests
{
    // A message to the ombudsman (SendMessagePopup from the settings; OuvidoriaScreenServer).
    [Collection("App")]
    public class OmbudsmanTests
    {
        [Fact]
        public async Task AnaMessagesTheOmbudsmanWithHerNameAfterForgettingTheTextThenAnonymously()
        {
            var (server, app) = await AppStartTests.startWithServer();
            await using (server)
            {
                List<ServerOmbudsmanMessage> messages = server.Services.GetRequiredService<ServerHost>().Data.People.OmbudsmanMessages;
                await AppStartTests.login(app, "ana", "ana123");
                await AppStartTests.openFromMenu(app, "Settings");
                await AppStartTests.waitFor(app, "btnOmbudsman");
                await app.Run("tap btnOmbudsman");
                await AppStartTests.waitFor(app, "Messagetext");
                await app.Run("type SubjectText Parking");
                Assert.Contains("Write the message to the ombudsman.", await app.Run("tap \"Send email\""));
                Assert.Contains("editor Messagetext", await app.Run("answer OK"));
                // Still empty after the refused send, so indexes 0 and 1 below count only the
                // sends that went through.
                Assert.Empty(messages);

                await app.Run("type Messagetext \"The car park lights are out.\"");
                Assert.Contains("Mensagem enviada com sucesso", await app.Run("tap \"Send email\""));
                Assert.StartsWith("== AppSettings", await AppStartTests.waitFor(app, "btnOmbudsman"));
                Assert.Equal(("ana", "Parking", "The car park lights are out."), (messages[0].From, messages[0].Subject, messages[0].Text));

                // Sent again without her name.
                await app.Run("tap btnOmbudsman");
                await AppStartTests.waitFor(app, "Messagetext");
                await app.Run("type Messagetext \"The lights are still out.\"");
                // The frame toggle switches sending without the name on; no subject is typed this
                // time either, so the stored subject is empty as well.
                Assert.Contains("switch: on", await app.Run("toggle frame"));
                await app.Run("tap \"Send email\"");
                await AppStartTests.waitFor(app, "btnOmbudsman");
                Assert.Equal(("", "", "The lights are still out."), (messages[1].From, messages[1].Subject, messages[1].Text));
            }
        }
    }
}
