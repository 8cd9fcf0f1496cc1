/*
 * Byte-sized payslip value kind, 0 to 3; in this namespace it hides System.ValueType.
 */
namespace PelneRix.RemoteComponents.Payslip
{
    public enum ValueType : byte
    {
        vtUnknown  = 0,
        vtSalary   = 1,
        vtExtras   = 2,
        vtDiscount = 3
    }
}
