/*
 * Lists four factor options: none, e-mail, SMS and push. afNone is the default value 0.
 */
namespace BeldaLor.Pages.Password
{
    public enum TAuthenticationFactors
    {
        afNone, afEMail, afSMS, afPush
    }
}
