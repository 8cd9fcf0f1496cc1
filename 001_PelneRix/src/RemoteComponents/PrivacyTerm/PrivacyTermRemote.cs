/*
 * Remote component for privacy terms. initialize opens a handle on the given server class with a
 * single insert request. setAcceptPrivacyTermsAsync sends the user's acceptance with opAuthorize
 * on a handle supplied by the caller. The employee and user ids are copied from the client at
 * construction.
 */
using System;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using RpcRecord = PelneRix.Buffer.RPCRecord;

namespace PelneRix.RemoteComponents.PrivacyTerm
{
  public class PrivacyTermRemote : RemoteBaseComponent, IPrivacyTermService
  {
    public int employeeId { get; set; }
    private int _userId { get; set; }

    /// <summary>
    /// The ids are read once here, so later changes on the client are not seen by this instance.
    /// </summary>
    public PrivacyTermRemote(IRPCClientService pClient, string pClassName, string pContext)
      : base(pClient, pClassName, pContext)
    {
      employeeId = pClient.employeeId;
      _userId = pClient.idUser;
    }

    /// <summary>
    /// Returns false if already initialized. The handle is stored whatever the result, but
    /// initialized is set only on reOK.
    /// </summary>
    public async override Task<(bool, string)> initialize()
    {
      if (initialized)
        return (false, "Already initialized.");

      RequestPair[] lRequest =
      {
        new RequestPair((uint)ValidOperation.opInsert, new RPCBuffer())
      };
      uint[] lValidOp = { (uint)ValidOperation.opInsert };
      try
      {
        (ExecutionResult executionResult, uint remoteHandle, RequestPair[] requests, string errorMessage)
          = await client.simpleTransactionExecute(serverClass, serverContext, lRequest, lValidOp);

        this.remoteHandle = remoteHandle;
        if (executionResult == ExecutionResult.reOK)
        {
          initialized = true;
          return (true, "");
        }
        return (false, errorMessage);
      }
      catch (Exception ex)
      {
        return (false, ex.Message);
      }
    }

    public async Task<(bool result, string message)> setAcceptPrivacyTermsAsync(uint pHandle)
    {
      try
      {
        RPCBuffer lBuffer = new RPCBuffer();
        // Replaces the handle from initialize with the caller's handle, so any later call on this
        // instance also uses it.
        remoteHandle = pHandle;
        lBuffer.writeIntField(true, _userId);
        // Sends the user id. When the reply is not opAuthorize, the error text is the reply's
        // first string field if it has data, otherwise a message naming the reply code.
        var lReply = await client.transactionExecute(remoteHandle, (uint)ValidOperation.opAuthorize, lBuffer, new[] { (uint)ValidOperation.opAuthorize }, -1);

        // The terms count as accepted only when the server answers with opAuthorize.
        if (lReply.message != (uint)ValidOperation.opAuthorize)
          return (false, lReply.buffer.hasData ? lReply.buffer.fieldAsString[0] : String.Format("Unknown message ({0}).", lReply.message));
        return (true, "");
      }
      catch (Exception ex)
      {
        return (false, ex.Message);
      }
    }
  }
}
