namespace PelneRix.RemoteComponents.Workflow
{
  /// <summary>
  /// The values are fixed explicitly and stored in a byte, so existing numbers must never be reused
  /// or changed.
  /// </summary>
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
		wttTransferWithProfileAccess = 14
	}
}
