/*
 * Byte-sized conversion status, implicitly 0 stopped through 3 finished.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.SpoolManager
{
    public enum ConversionStatus : byte
    {
        mrdcsStopped,
        mrdcsRunning,
        mrdcsError,
        mrdcsFinished
    }
}
