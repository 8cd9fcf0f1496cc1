/*
 * Byte-sized subscriber kind; values start at 1, so 0 matches no member.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.DigitalDocument
{
    public enum SubscriberType : byte
    {
        stCompany  = 1,
        stEmployee = 2
    }
}
