/*
 * Extends IDalriNexService with workflow-entry calls that list an entry's transactions as an
 * RPCBuffer, execute one with remarks and a signature, and fetch its approval transaction, which
 * may be null.
 */
using PelneRix.Buffer;
using PelneRix.RemoteComponents.DalriNex;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.Workflow
{
  public interface IWorkflowGridService: IDalriNexService
  {
    Task<(bool Success, string resultMessage, RPCBuffer transactions)> getWorkflowTransactions(int pWorkflowEntryId);
    Task<(bool Success, string resultMessage)> executeWorkflowTransaction(int pTransactionId, int pWorkflowEntryId, string pRemarks, string pSignature);
    Task<(bool Success, string resultMessage, WorkflowTransactionInfo? transaction)> getApprovalTransaction(int pWorkflowEntryId);
  }
}
