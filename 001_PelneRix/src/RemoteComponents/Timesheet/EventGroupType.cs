/*
 * Byte-sized timesheet event groups, explicitly numbered 1 to 12, covering worked, credited and
 * debited hours and previous, approved and actual balances. Because 0 matches no member, a
 * default-initialized value falls outside the set.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.Timesheet
{
    public enum EventGroupType : byte
    {
        egWorkedHours                = 1,
        egCreditedHours              = 2,
        egDebitedHours               = 3,
        egPreviousBalance            = 4,
        egApprovedBalance            = 5,
        egRegularWorkedHours         = 6,
        egIntermediateAbsence        = 7,
        egBalanceAddition            = 8,
        egPreviousBalancePositive    = 9,
        egPreviousBalanceNegative    = 10,
        egActualBalancePositive      = 11,
        egActualBalanceNegative      = 12
    }
}
