using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.SpoolManager
{
    /// <summary>
    /// Format a report is converted to before download.
    /// </summary>
    public enum TargetConversion : byte
    {
        tcNone,
        tcRAF,
        tcXLS,
        tcPDF,
        tcRTF,
        tcHTML,
        tcDOC,
        tcXLSX
    }

    /// <summary>
    /// Reports in the server spool.
    /// </summary>
    public interface ISpoolManagerService : IRemoteBaseComponentService
    {
        IReadOnlyCollection<PrintFileInfo> reportsAvailable { get; }

        /// <summary>
        /// Fills reportsAvailable.
        /// </summary>
        Task<(bool success, string message)> getReportList();
        /// <summary>
        /// Writes into pOutput, which the caller owns and disposes. pProgress receives the current
        /// task and its position.
        /// </summary>
        Task<(bool success, string message)> downloadReport(PrintFileInfo pReport, TargetConversion pTargetConversion,
                                                            Stream pOutput,  IProgress<(string task, double pos)> pProgress);
        Task<(bool success, string message)> deleteReport(string pReportId);
    }
}
