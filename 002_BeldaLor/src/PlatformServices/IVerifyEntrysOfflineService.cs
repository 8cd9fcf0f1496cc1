/*
 * Declares a single scheduling call that takes no arguments and returns nothing.
 */
namespace BeldaLor.PlatformServices
{
    public interface IVerifyEntrysOfflineService
    {
        void DoSchedule();
    }
}
