/*
 * Byte-sized grid operators numbered implicitly from 0: arithmetic, comparison, logical, like and
 * brackets, so otCloseBrack is 14.
 */
namespace PelneRix.RemoteComponents.DalriNex
{
    public enum GridOperatorType : byte
    {
        otPlus,
        otMinus,
        otTimes,
        otDivision,
        otGreaterEqual,
        otLessEqual,
        otGreater,
        otLess,
        otEqual,
        otNotEqual,
        otAnd,
        otOr,
        otLike,
        otOpenBrack,
        otCloseBrack
    }
}
