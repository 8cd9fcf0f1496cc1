/*
 * Declares an observer scheme for remote processes. Observers subscribe and unsubscribe per
 * handle. They are called either with one updated process, or with the whole list plus a flag
 * saying whether any processes were deleted.
 */
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.Process
{
    public interface IProcessMonitorObserver
    {
        void processInformationUpdated(ProcessInformation pProcess);
        void allProcessesInformationUpdated(IReadOnlyList<ProcessInformation> pProcesses, bool pProcessesWereDeleted);
    }

    public interface IProcessMonitorService : IRemoteBaseComponentService
    {
        /// <summary>
        /// The interval is read-only and its unit is not stated here.
        /// </summary>
        int fetchInterval { get; }
        IReadOnlyCollection<ProcessInformation> processes { get; }

        void subscribe(IProcessMonitorObserver pObserver, uint pHandle);
        void unsubscribe(IProcessMonitorObserver pObserver, uint pHandle);
        ProcessInformation getProcessInformation(uint pHandle);
    }
}
