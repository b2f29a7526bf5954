/*
 * Reports the version and folder of the running launcher, taken from its entry assembly file. Both
 * properties are recomputed on every read, and Version.Parse throws if the file version is missing
 * or is not a dotted number.
 */
using LauncherCoreLibrary.Services.SelfUpdating;
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace SeldaBex.Modules.SelfUpdating.Models
{
    public class DefaultLocalInfoProvider : ILocalInfoProvider
    {
        public Version InstalledVersion => GetInstalledVersion();

        public string Directory => GetDirectory();

        private static Version GetInstalledVersion()
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            return Version.Parse(versionInfo.FileVersion);
        }

        private static string GetDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }
    }
}
