using System;
using System.IO;

namespace LauncherCoreLibrary
{
    /// <summary>
    /// Folders of the launcher's own data: settings, installed games and their play time.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The launcher data folder beside the working directory; created when missing.
        /// </summary>
        public static string AppFolder
        {
            get
            {
                var folder = Path.Combine(Environment.CurrentDirectory, "LauncherData");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string GetGameContentFolder(string unicName) => Path.Combine(AppFolder, "Games", unicName);

        public static string GetGameTimeFile(string unicName) => Path.Combine(AppFolder, "RunTime", unicName + ".time");
    }
}
