/*
 * Lists two kinds of day detail, punches and event values; tddPunch is the default 0.
 */
namespace BeldaLor.Pages.Timesheet
{
    public enum TimesheetDayDetailsType
    {
        tddPunch, tddEventValue
    }
}
