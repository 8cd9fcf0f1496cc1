/*
 * Holds the state of one swipeable pending-request entry. The swipe-open, loading and approval
 * flags raise change notifications through setProperty, but the entry id and the transaction info
 * do not.
 */
using PelneRix.RemoteComponents.Workflow;
using PelneRix.Models;

namespace BeldaLor.Pages.PendingRequests
{
	public class PendingRequestsSwipeViewModel : ObservableObject
	{
		bool _swipeOpen;
		public bool swipeOpen
		{
			get => _swipeOpen;
			set => setProperty(ref _swipeOpen, value);
		}

		public int currentEntryId { get; set; } = -1;

		bool _loading;
		public bool loading
		{
			get => _loading;
			set => setProperty(ref _loading, value);
		}

		public WorkflowTransactionInfo? transactionInfo { get; set; } = null;

		bool _hasApproval;
		public bool hasApproval
		{
			get => _hasApproval;
			set => setProperty(ref _hasApproval, value);
		}
	}
}
