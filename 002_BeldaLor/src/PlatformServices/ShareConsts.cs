/*
 * Builds an email body in HTML and in plain text with the same content. It holds a localized
 * greeting with the recipient, blank lines, a localized closing with the sender, and a "sent from"
 * line with the client's application name.
 */
using BeldaLor.Helpers;
using Xamarin.Forms;

namespace BeldaLor.PlatformServices
{
    public static class ShareConsts
    {
        public static string getEmailBodyHtml(string pSenderName, string pRecipientName)
        {
            return $"<html>{LocalizationExtension.getDisplayString("EmailHello")} <b>{pRecipientName}</b>,<br/><br/><br/><br/><br/><br/>{LocalizationExtension.getDisplayString("EmailGreetings")}<br/><b>{pSenderName}</b><h6>{LocalizationExtension.getDisplayString("EmailSentFrom")} {App.client.applicationName}</h6></html>";
        }

        public static string getEmailBodyPlain(string pSenderName, string pRecipientName)
        {
            // Newlines stand in for the HTML version's line breaks, and the h6 heading becomes a
            // plain line.
            return $"{LocalizationExtension.getDisplayString("EmailHello")} {pRecipientName},\n\n\n\n\n\n\n{LocalizationExtension.getDisplayString("EmailGreetings")}\n{pSenderName}\n\n{LocalizationExtension.getDisplayString("EmailSentFrom")} {App.client.applicationName}";
        }
    }
}
