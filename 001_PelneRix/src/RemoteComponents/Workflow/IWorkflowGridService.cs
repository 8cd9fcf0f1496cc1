/*
 * Declares workflow grid operations that each return a success flag and error text: running a
 * transaction on a workflow entry, fetching the entry's transactions and picking its single
 * approval transaction.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.DalriNex;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.Workflow
{
  public interface IWorkflowGridService : IDalriNexService, IRemoteDataComponentService, IRemoteBaseComponentService
  {
    Task<(bool isOk, string error)> executeWorkflowTransaction(int pTransactionId, int pWorkflowEntryId, string pRemarks, string pSignature);

    Task<(bool isOk, string err, RPCBuffer? transactions)> getWorkflowTransactions(int pWorkflowEntryId);
    Task<(bool isOk, string error, WorkflowTransactionInfo? approvalTransaction)> getApprovalTransaction(int pWorkflowEntryId);

  }

}
