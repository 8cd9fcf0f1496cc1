/*
 * Settable description of one remote transaction: ids and captions, action and type, order and
 * group, icon, permission, and flags for signature and observation, plus a parameter store of its
 * own.
 */
using PelneRix.Buffer;

namespace PelneRix.RemoteComponents.ApProvider
{
    public class TransactionItem
    {
        public uint transactionId { get; set; }

        public string caption { get; set; }

        public string shortCaption { get; set; }

        /// <summary>
        /// Get-only and created along with the item, so each item owns its own parameter store;
        /// callers fill it rather than replace it.
        /// </summary>
        public RemoteParamStorage transactionParams { get; } = new RemoteParamStorage();

        public TransactionAction action { get; set; }

        public TransactionType type { get; set; }

        public int order { get; set; }

        public int groupId { get; set; }

        public int iconId { get; set; }

        public bool canDo { get; set; }

        public bool useDigitalSignature { get; set; }

        public bool requestWfObs { get; set; }

        public bool requiredWfObs { get; set; }

        public string customMsg { get; set; }

        public TransactionItem()
        {
        }
    }
}
