using System;
using System.Reflection;
using Android.App;
using Android.Runtime;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{

    [Preserve(AllMembers = true)]
    public class AssemblyInfoDroid : IAssemblyInfoService
    {
        [Obsolete]
        public string getAppFullVersionNumber()
        {
            var context = Application.Context;
            // Flags 0 asks for basic package info only. VersionName is the user-facing version
            // string, which can differ from the file version that getAppAboutInfo reports.
            var pInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            return pInfo.VersionName;
        }

        public string getAppName()
        {
            // Returns the first title attribute found, or null when the assembly has none; false
            // skips inherited attributes.
            var attributes = GetType().GetTypeInfo().Assembly.GetCustomAttributes(
            typeof(AssemblyTitleAttribute), false);

            foreach (var attribute in attributes)
            {
                if (attribute is AssemblyTitleAttribute title)
                {
                    return title.Title;
                }
            }
            return null;
        }

        public AboutThisAppInfo getAppAboutInfo()
        {

            // All attributes are read at once and sorted by type below. A type without a case
            // leaves its field unset, and attribute order does not matter because each case writes
            // a different field.
            var attributes = GetType().GetTypeInfo().Assembly.GetCustomAttributes(false);

            var info = new AboutThisAppInfo();

            foreach (var attribute in attributes)
            {
                switch (attribute)
                {
                    case AssemblyTitleAttribute title:
                        info.appName = title.Title;
                        // Strips the product prefix, so "Tallario Ponto" becomes "Ponto".
                        // A null title would throw.
                        if (info.appName.StartsWith("Tallario ", StringComparison.OrdinalIgnoreCase))
                            info.appName = info.appName.Substring(9);
                        break;

                    case AssemblyDescriptionAttribute desc:
                        info.appSubtitle = desc.Description;
                        break;

                    case AssemblyCompanyAttribute company:
                        info.companyName = company.Company;
                        break;

                    case AssemblyCopyrightAttribute copy:
                        info.copyright = copy.Copyright;
                        break;

                    case AssemblyFileVersionAttribute file:
                        info.version = file.Version;
                        break;

                    case AssemblyTrademarkAttribute trademark:
                        // The trademark attribute carries the value stored in sha.
                        info.sha = trademark.Trademark;
                        break;

                    case AssemblyConfigurationAttribute config:
                        // The build configuration text is copied as is into buildInfo.
                        info.buildInfo = config.Configuration;
                        break;
                    default:
                        break;
                }
            }

            return info;
        }
    }
}
