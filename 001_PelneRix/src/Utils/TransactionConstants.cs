/*
 * Integer transaction identifiers for vacation insertion and for multi-transaction vacation
 * requests.
 */
namespace PelneRix.Utils
{
    public static class TransactionConstants
    {
        public const int VACATION_INSERT = 37892;
        public const int VACATION_MULTI_TRANS = 33747;
    }
}
