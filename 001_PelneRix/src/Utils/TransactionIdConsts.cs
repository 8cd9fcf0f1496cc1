/*
 * The same two vacation transaction identifiers and values as TransactionConstants, under another
 * class name.
 */
namespace PelneRix.Utils
{
    public static class TransactionIdConsts
    {
        public const int VACATION_INSERT = 37892;
        public const int VACATION_MULTI_TRANS = 33747;
    }
}
