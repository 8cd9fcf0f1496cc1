/*
 * Holds the immutable description of one workflow transaction and a fixed table of how each
 * transaction type is drawn. The grid remote builds WorkflowTransactionInfo from a transaction
 * record, and WorkflowConsts maps each listed type to a glyph character and a hex color string.
 */
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.Workflow
{
  public readonly struct WorkflowTransactionInfo
  {
    public WorkflowTransactionInfo(int pId, WorkflowTransactionType pType, string pDescription, bool pDisableRemarks, bool pRequiresRemarks)
    {
      this.transactionId = pId;
      this.transactionType = pType;
      this.description = pDescription;
      this.disableRemarks = pDisableRemarks;
      this.remarksRequired = pRequiresRemarks;
    }

    public int transactionId { get; }

    public WorkflowTransactionType transactionType { get; }

    public string description { get; }

    public bool disableRemarks { get; }

    public bool remarksRequired { get; }
  }

  public static class WorkflowConsts
  {
    /// <summary>
    /// Several types share one glyph and color, such as restart and restore, or include user,
    /// remove user and unknown. The indexer throws KeyNotFoundException for any type not listed
    /// here.
    /// </summary>
    public static readonly IReadOnlyDictionary<WorkflowTransactionType, (char icon, string color)> TRANSACTION_TYPE_ICONS = new Dictionary<WorkflowTransactionType, (char, string)>
    {
      { WorkflowTransactionType.wttDraftSave, ('\uF0ca', "#68A0B3") },
      { WorkflowTransactionType.wttApproval , ('\uF00c', "#82AA4E") },
      { WorkflowTransactionType.wttReprove , ('\uF00d', "#D66666") },
      { WorkflowTransactionType.wttReproveSilent , ('\uF05e', "#E25151") },
      { WorkflowTransactionType.wttQuery , ('\uF544', "#68A0B3") },
      { WorkflowTransactionType.wttSuspend , ('\uF071', "#E55F2C") },
      { WorkflowTransactionType.wttSuspendForever , ('\uf3e5', "#3C8BA6") },
      { WorkflowTransactionType.wttSendTo, ('\uF303', "#ED911C") },
      { WorkflowTransactionType.wttSuspendFlow , ('\uF071', "#E55F2C") },
      { WorkflowTransactionType.wttSubTransaction , ('\uF126', "#68A0B3") },
      { WorkflowTransactionType.wttRestart , ('\uF05E', "#E25151") },
      { WorkflowTransactionType.wttRestore , ('\uF05E', "#E25151") },
      { WorkflowTransactionType.wttIncludeUser , ('\uF079', "#3C8BA6") },
      { WorkflowTransactionType.wttRemoveUser , ('\uF079', "#3C8BA6") },
      { WorkflowTransactionType.wttUnknown , ('\uF079', "#3C8BA6") }
    };

  }
}
