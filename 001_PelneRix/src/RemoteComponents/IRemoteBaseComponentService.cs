/*
 * Declares the base contract that most remote component interfaces extend: an RPC client, a remote
 * handle, server class and context, an initialized flag, and async initialize and terminate calls
 * that each return success and message.
 */
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents
{
    using Client;

    public interface IRemoteBaseComponentService
    {
        IRPCClientService client { get; }
        uint remoteHandle { get; }
        string serverClass { get; }
        string serverContext { get; }
        bool initialized { get; }

        Task<(bool success, string message)> initialize();
        Task<(bool success, string message)> terminate();
    }
}
