using System;
using System.IO;
using ApiSeldaBex.Entities.Configs;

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

        /// <summary>
        /// The cached copy of a game's poster or image (preparation downloads it), named by its hash.
        /// </summary>
        public static string GetImageFile(Image image)
            => Path.Combine(AppFolder, "Images", (image.Hash ?? image.Id.ToString()) + Path.GetExtension(image.Link));
    }
}
