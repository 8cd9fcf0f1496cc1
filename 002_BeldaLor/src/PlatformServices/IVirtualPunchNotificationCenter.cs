/*
 * Declares a settable reference to an IVirtualPunchInOut instance.
 */
namespace BeldaLor.PlatformServices
{
    public interface IVirtualPunchNotificationCenter
    {
        IVirtualPunchInOut VirtualPunchInPunchOutPageWithoutMap { get; set; }
    }
}
