/*
 * Declares a remote component to delete, get and save a stored signature. Each call takes a
 * DigitalSignatureModel and returns a success flag and message.
 */
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.DigitalSignature
{
    public interface IDigitalSignatureService : IRemoteBaseComponentService
    {
        Task<(bool pSuccess, string pMessage)> deleteStoredSignature(DigitalSignatureModel pSignatureModel);
        Task<(bool pSuccess, string pMessage)> getStoredSignature(DigitalSignatureModel pSignatureModel);
        Task<(bool pSuccess, string pMessage)> saveStoredSignature(DigitalSignatureModel pSignatureModel);
    }
}
