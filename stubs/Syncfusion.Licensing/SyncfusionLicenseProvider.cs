// Stand-in for Syncfusion's licensing assembly: RegisterLicense takes the key the app would pass and
// does nothing with it; no key is stored, made or checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { }
    }
}
