/*
 * Declares a spool manager component that lists available reports, downloads one converted to a
 * TargetConversion format into a caller-supplied Stream with progress reporting, and deletes a
 * report by string id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.SpoolManager
{
    /// <summary>
    /// The numbering differs from FileType: tcXLS is 2 where tfXLS is 7, so casting between the two
    /// enums gives the wrong member.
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

    public interface ISpoolManagerService : IRemoteBaseComponentService
    {
        IReadOnlyCollection<PrintFileInfo> reportsAvailable { get; }

        Task<(bool result, string message)> getReportList();
        /// <summary>
        /// Progress arrives as a string paired with a double.
        /// </summary>
        Task<(bool result, string message)> downloadReport(PrintFileInfo pReport, TargetConversion pTargetConversion,
                                                            Stream pOutput,  IProgress<(string, double)> pProgress);
        Task<(bool result, string message)> deleteReport(string pReportId);
    }
}
