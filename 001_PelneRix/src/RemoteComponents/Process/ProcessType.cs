/*
 * Byte-sized process kind, numbered implicitly 0 through 4.
 */
namespace PelneRix.RemoteComponents.Process
{
    public enum ProcessType : byte
    {
        ptNormal,
        ptProcessControl,
        ptPayrollEngine,
        ptProcessControlWithFlexMonitor,
        ptReport
    }
}
