/*
 * Declares one async call that accepts the privacy terms for a given handle.
 */
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.PrivacyTerm
{
    public interface IPrivacyTermService : IRemoteBaseComponentService
    {
        Task<(bool result, string message)> setAcceptPrivacyTermsAsync(uint pHandle);
    }
}
