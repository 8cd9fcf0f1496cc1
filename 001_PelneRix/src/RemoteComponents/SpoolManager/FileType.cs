/*
 * Byte-sized spool file type, numbered implicitly from tfNone 0 to tfZIP 10.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.SpoolManager
{
    public enum FileType : byte
    {
        tfNone,
        tfRAF,
        tfTXT,
        tfPDF,
        tfEmail,
        tfPageSlice,
        tfRptSlice,
        tfXLS,
        tfXLSX,
        tfCSV,
        tfZIP
    }
}
