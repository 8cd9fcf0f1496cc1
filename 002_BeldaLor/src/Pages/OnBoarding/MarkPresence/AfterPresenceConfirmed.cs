/*
 * Declares a void callback type with no arguments, used for presence confirmation.
 */
namespace BeldaLor.Pages.OnBoarding.MarkPresence
{
    public delegate void AfterPresenceConfirmed();
}
