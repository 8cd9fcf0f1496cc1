/*
 * Declares a workflow inspector on top of IApProviderService, tied to an owning
 * IWorkflowGridService and to child forms, some of which can be disabled. Its async calls read
 * transactions, scope, and original or prior values, evaluate conditioned fields, list, download
 * and delete attachments, and execute a transaction with remarks and a signature.
 */
using System.IO;
using System.Collections.Generic;
using PelneRix.Buffer;
using PelneRix.RemoteComponents.ApProvider;
using System.Threading.Tasks;
using PelneRix.Models;

namespace PelneRix.RemoteComponents.Workflow
{
  public interface IWorkflowInspectorService : IApProviderService
  {
    string scopeClassName { get; }
    IWorkflowGridService ownerGrid { get; }
    RPCBuffer childForms { get; }
    List<int> disabledForms { get; } //  disabled child forms
    bool checkConsistencyOnInsert { get; }
    int BaseFieldIndex { get; }

    Task<(bool success, string error, RPCBuffer buffer)> getWorkflowTransactions();
    /// <summary>
    /// Unlike most members here, returns the RPCBuffer alone, with no success flag or error text.
    /// </summary>
    Task<RPCBuffer> EvaluateConditionedFields(int fieldIdx, string fieldValue, int stepId);
    Task<(bool ok, List<FileItem> attachments)> GetCountAttachments();
    Task<(bool success, string error, RPCBuffer buffer)> GetScope();
    Task<(bool success, string error)> executeWorkflowTransaction(int pTransactionId, string pRemarks, string pSignature);
    Task<(bool ok, MemoryStream mem)> DownloadAttachment(FileItem file);
    Task<bool> DeleteAttachment(FileItem file);
    Task<(bool success, RPCBuffer buffer)> loadOriginalValues();
    Task<(bool success, string error)> showPriorValues(int etapaWF);
    Task<(bool Success, string resultMessage)> GetWorkFlowViewFields(RPCBuffer buffer);
  }
}
