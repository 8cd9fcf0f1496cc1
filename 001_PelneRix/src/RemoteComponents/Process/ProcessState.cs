/*
 * Byte-sized process state, numbered implicitly 0 to 4, with psRunning as 0.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.Process
{
    public enum ProcessState : byte
    {
        psRunning,
        psCanceled,
        psFinalizedWithoutInfo,
        psFinalizedWithInfo,
        psRejected
    }
}
