/*
 * Declares one async call that marks presence for a training under a remote handle, optionally
 * flagged as by QR code.
 */
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.OnBoarding.MarkPresence
{
    public interface IMarkPresenceService : IRemoteBaseComponentService
    {
        Task<(bool success, string message)> doMarkPresence(uint pRemoteHandle, Training.Training pTraining, bool pByQrCode = false);
    }
}
