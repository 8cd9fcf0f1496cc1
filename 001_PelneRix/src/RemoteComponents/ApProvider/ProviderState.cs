/*
 * Lists the five provider states, stored in one byte.
 */
namespace PelneRix.RemoteComponents.ApProvider
{
    public enum ProviderState : byte
    {
        dsInsert,
        dsUpdate,
        dsBrowse,
        dsEmpty,
        dsNotInitiated
    }
}
