/*
 * Declares a void callback that receives the ApProvider sender and an RPCBuffer.
 */
using PelneRix.Buffer;

namespace BeldaLor.CustomUIComponents.Provider
{
    public delegate void OnProviderParamsRequestedDelegate(ApProvider pSender, RPCBuffer pInitBuffer);
}
