/*
 * Declares access to the app's full version number, its name and an AboutThisAppInfo.
 */
namespace BeldaLor.PlatformServices
{
    public interface IAssemblyInfoService
    {
        string getAppFullVersionNumber();
        string getAppName();
        AboutThisAppInfo getAppAboutInfo();
    }
}
