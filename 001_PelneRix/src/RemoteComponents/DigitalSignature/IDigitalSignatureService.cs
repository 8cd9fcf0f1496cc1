using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.DigitalSignature
{
    /// <summary>
    /// The user's stored signature. Every call reads or writes through the given model.
    /// </summary>
    public interface IDigitalSignatureService : IRemoteBaseComponentService
    {
        Task<(bool success, string message)> deleteStoredSignature(DigitalSignatureModel pSignatureModel);
        Task<(bool success, string message)> getStoredSignature(DigitalSignatureModel pSignatureModel);
        Task<(bool success, string message)> saveStoredSignature(DigitalSignatureModel pSignatureModel);
    }
}
