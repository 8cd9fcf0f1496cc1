/*
 * Indexes 0, 1 and 2 for the column, operator and value of a grid filter entry.
 */
namespace PelneRix.RemoteComponents.DalriNex
{
    public static class GridFilterConsts
    {
        public const int F_COLUMN   = 0;
        public const int F_OPERATOR = 1;
        public const int F_VALUE    = 2;
    }
}
