/*
 * Describes the launcher package: a download Uri, an executable file name, a version string and a
 * change-log link.
 */
using System;

namespace ApiSeldaBex.Entities.Configs
{
    public class LauncherInfo
    {
        public Uri PackageLink { get; set; }
        public string ExeFileName { get; set; }
        public string Version { get; set; }
        public string ChangeLogLink { get; set; }
    }
}
