using PelneRix.RPCMessages;

namespace BeldaLor.Pages.Login
{
    /// <summary>
    /// Messages of the kiosk clock class (VirtualClockInClockOutMobileKiosk), written from
    /// KioskMode, its only caller. The kiosk opens its transaction with the device-identity
    /// request (empty buffer), reads the clock with the time request (answered with
    /// AM_BATIDASTIMER_TIME_SET) and punches with the kiosk punch, as the employee clock does.
    /// </summary>
    public enum ApCommands : uint
    {
        vc1w_vc1pIdentity = ApplicationRPCMessages.AM_GET_VIRTUAL_CLOCK_DEVICE_INFO,
        vc1r_VirtualClock = ApplicationRPCMessages.AM_BATIDASTIMER_TIME_GET,
        vc1p_VirtualClockPunch = ApplicationRPCMessages.AM_BATIDASTIMER_BATIDA_KIOSK_SET
    }
}
