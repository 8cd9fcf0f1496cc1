/*
 * Workflow transaction codes stored as bytes from 0 to 14, where every code carries two names.
 */
namespace PelneRix.RemoteComponents.Workflow
{
  public enum WorkflowTransactionType : byte
  {
		wttNone = 0,
		wttApproval = 1,
		wttRejection = 2,
		wttCancellation = 3,
		wttAutomatic = 4,
		wttErrorAutomatic = 5,
		wttReturn = 6,
		wttAdjustment = 7,
		wttError = 8,
		wttSwitch = 9,
		wttCancellationAutomatic = 10,
		wttCancellationWithProcess = 11,
		wttResponsibilityTransfer = 12,
		wttResponsibilityTransferAutomatic = 13,
		wttTransferWithProfileAccess = 14,
		// The names the icon table (WorkflowConsts) gives the same codes, in the same order.
		wttDraftSave = 0,
		wttReprove = 2,
		wttReproveSilent = 3,
		wttQuery = 4,
		wttSuspend = 5,
		wttSuspendForever = 6,
		wttSendTo = 7,
		wttSuspendFlow = 8,
		wttSubTransaction = 9,
		wttRestart = 10,
		wttRestore = 11,
		wttIncludeUser = 12,
		wttRemoveUser = 13,
		wttUnknown = 14
	}
}
