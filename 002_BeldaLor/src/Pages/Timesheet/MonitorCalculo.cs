using System.Collections.Generic;
using PelneRix.RemoteComponents.Process;

namespace BeldaLor.Helpers.CustomControls
{
    /// <summary>
    /// Watches one calculation process through App.processMonitor (RegularizeTimeSheetEvents
    /// .AguardaCalculo); ProcessoFinalizado turns true once the process is no longer running.
    /// </summary>
    public class MonitorCalculo : IProcessMonitorObserver
    {
        public bool ProcessoFinalizado { get; private set; }

        public void processInformationUpdated(ProcessInformation pProcess)
        {
            ProcessoFinalizado = pProcess.processState != ProcessState.psRunning;
        }

        public void allProcessesInformationUpdated(IReadOnlyList<ProcessInformation> pProcesses, bool pProcessesWereDeleted)
        {
        }
    }
}
