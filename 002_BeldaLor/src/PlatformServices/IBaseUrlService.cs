/*
 * Declares a single call that returns the base URL as a string.
 */
namespace BeldaLor.PlatformServices
{
    public interface IBaseUrlService
    {
        string getBaseUrl();
    }
}
