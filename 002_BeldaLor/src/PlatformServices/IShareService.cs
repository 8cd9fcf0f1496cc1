/*
 * Declares sharing a title, message and file path, and opening e-mail to an address.
 */
using System;
using System.Threading.Tasks;

namespace BeldaLor.PlatformServices
{
    public interface IShareService
    {
        Task show(String pTitle, String pMessage, String pFilePath);

        Task openEmail(String pAddress, String pSenderName, String pRecipientName);
    }
}
