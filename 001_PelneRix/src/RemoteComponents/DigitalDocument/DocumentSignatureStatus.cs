/*
 * Byte-sized document signature status, explicitly 0 to 3, with 0 unknown.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.DigitalDocument
{
    public enum DocumentSignatureStatus : byte
    {
        dssUnknown  = 0,
        dssCreated  = 1,
        dssSended   = 2,
        dssEnded    = 3
    }
}
