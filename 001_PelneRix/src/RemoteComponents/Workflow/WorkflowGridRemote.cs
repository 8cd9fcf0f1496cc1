/*
 * Fetches and runs workflow transactions over the RPC client as a DalriNexRemote.
 * getWorkflowTransactions asks the server for an entry's transactions and caches each successful
 * reply buffer by entry id. getApprovalTransaction reads through it, so repeat calls for one entry
 * hit the cache. clearData disposes every cached buffer, so buffers handed out earlier must not be
 * used after it runs. Failures return a false flag with a message instead of throwing.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.Workflow
{
  public class WorkflowGridRemote : DalriNexRemote, IWorkflowGridService, IDalriNexService, IRemoteDataComponentService, IRemoteBaseComponentService
  {
    /// <summary>
    /// Keyed by workflow entry id; buffers are handed to callers as they are and disposed only in
    /// clearData.
    /// </summary>
    private Dictionary<int, RPCBuffer> _transactionsCache = new Dictionary<int, RPCBuffer>();

    public WorkflowGridRemote(IRPCClientService pClient, string pClass = "PendenciasWFMobileGrid", string pContext = "") : base(pClient, pClass, pContext)
	  {
	  }

    public async Task<(bool isOk, string err, RPCBuffer? transactions)> getWorkflowTransactions(int pWorkflowEntryId)
    {
      RPCBuffer rpcbuffer;
      bool flag = this._transactionsCache.TryGetValue(pWorkflowEntryId, out rpcbuffer);
      (bool pIsOk, string pError, RPCBuffer? result) result;
      if (flag)
      {
        result = (true, "", rpcbuffer);
      }
      else
      {
        using (RPCBuffer input = new RPCBuffer())
        {
          try
          {
            input.writeIntField(true, pWorkflowEntryId);
            uint[] RPC_RESPONSE_MESSAGES = new uint[]
              {
                1879052321U
              };
            // The entry id is the only field sent; the reply's message id decides success below.
            RequestPair requestResult = await this.client.transactionExecute(this.remoteHandle, 1879052320U, input, RPC_RESPONSE_MESSAGES, -1);
            bool isDone = requestResult.message == 1879052321U;
            // Only a buffer from the expected reply message is cached.
            if (isDone)
              this._transactionsCache[pWorkflowEntryId] = requestResult.buffer;
            result = (isDone, isDone ? "" : "Invalid message returned while fetching transactions.", isDone ? requestResult.buffer : null);
          }
          catch (Exception ex)
          {
            // Errors become a false result carrying the exception text, and nothing is cached.
            result = (false, ex.Message, null);
          }
        }
      }
      return result;
    }

    public async Task<(bool isOk, string error)> executeWorkflowTransaction(int pTransactionId, int pWorkflowEntryId, string pRemarks, string pSignature)
    {
      (bool isOk, string error) result;
      // The init request goes with an empty buffer, ahead of the transaction buffer holding entry
      // id, transaction id, remarks and signature in that order.
      using (RPCBuffer initBuffer = new RPCBuffer())
      {
        using (RPCBuffer transactionBuffer = new RPCBuffer())
        {
          try
          {
            uint[] RPC_RESPONSE_MESSAGES = new uint[]
            {
              1879056386U,
              1896050693U
            };
            transactionBuffer.writeIntField(true, pWorkflowEntryId);
            transactionBuffer.writeIntField(false, pTransactionId);
            transactionBuffer.writeStringField(false, pRemarks);
            transactionBuffer.writeStringField(false, pSignature);
            RequestPair[] requestBuffers = new RequestPair[]
            {
                    new RequestPair(1879056385U, initBuffer),
                    new RequestPair(1896050693U, transactionBuffer)
            };
            var (exec, successMsg, errorMsg) = await client.simpleTransactionExecute(remoteHandle, requestBuffers, RPC_RESPONSE_MESSAGES, -1);
            // Success needs an OK execution result and a reply at position 1, matching the second
            // request, that carries the message id that request was sent with.
            result = exec != ExecutionResult.reOK
              ? (false, errorMsg)
              : successMsg[1].message == 1896050693U ? (true, "") : (false, "Invalid message returned while executing transaction.");
          }
          catch (Exception ex)
          {
            result = (false, ex.Message);
          }
        }
      }
      return result;
    }

    public async Task<(bool isOk, string error, WorkflowTransactionInfo? approvalTransaction)> getApprovalTransaction(int pWorkflowEntryId)
    {
      var (isOk, error, transactions) = await getWorkflowTransactions(pWorkflowEntryId);
      (bool pIsOk, string pError, WorkflowTransactionInfo? result) result;
      if (!isOk)
      {
        result = (false, error, null);
      }
      else
      {
        bool found = false;
        WorkflowTransactionInfo? res = null;
        // Field 5 holds the transaction type; fields 0, 1, 2 and 4 give id, description,
        // disable-remarks and remarks-required, and field 3 is not read.
        foreach (RPCRecord record in transactions)
        {
          WorkflowTransactionType type = (WorkflowTransactionType)record[5].asInteger;
          if (type == WorkflowTransactionType.wttApproval)
          {
            // A second approval record stops the scan and fails the call, so success means exactly
            // one approval.
            if (found)
            {
              return (false, "Duplicate Approval", null);
            }
            found = true;
            res = new WorkflowTransactionInfo(record[0].asInteger, type, record[1].asString, record[2].asBoolean, record[4].asBoolean);
          }
        }
        result = (found, found ? "" : "Not found", res);
      }
      return result;
    }

    protected override void clearData()
	  {
      base.clearData();
      // Base data is cleared first, then each cached buffer is disposed before the cache is
      // emptied.
      foreach (RPCBuffer value in _transactionsCache.Values)
	    {
        value.Dispose();
	    }
      _transactionsCache.Clear();
	  }


  }
}
