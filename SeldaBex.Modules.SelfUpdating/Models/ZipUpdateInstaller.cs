/*
 * Installs a zip package over the launcher folder and keeps each replaced file in an Old
 * subfolder. InstallUpdate first empties or creates Old, then extracts with prompt-on-overwrite.
 * For each entry whose target already exists, ConfirmOverwrite moves the existing file into Old at
 * the same relative path, and the extraction then writes the new file. Old thus holds only the
 * files replaced by the latest install.
 */
using ICSharpCode.SharpZipLib.Zip;
using LauncherCoreLibrary.Services.SelfUpdating;
using System.IO;

namespace SeldaBex.Modules.SelfUpdating.Models
{
    public class ZipUpdateInstaller : IUpdateInstaller
    {
        private const string OldDir = "Old";

        public void InstallUpdate(string packagePath, string targetDirectory)
        {
            FastZip fastZip = new FastZip();

            var oldDir = CreateOldDir(targetDirectory);

            FastZip.ConfirmOverwriteDelegate confirmOverwrite = 
                filePath => ConfirmOverwrite(filePath, oldDir, targetDirectory);

            fastZip.ExtractZip(packagePath, targetDirectory, FastZip.Overwrite.Prompt, confirmOverwrite, 
                null, null, true, true);
        }

        private static string CreateOldDir(string targetDirectory)
        {
            var oldDir = Path.Combine(targetDirectory, OldDir);

            if (!Directory.Exists(oldDir))
            {
                Directory.CreateDirectory(oldDir);
            }
            else
            {
                try
                {
                    Directory.Delete(oldDir, true);
                    // After the delete, the second call finds no folder and takes the create
                    // branch, so Old comes back empty.
                    return CreateOldDir(targetDirectory);
                }
                catch (System.Exception ex)
                {
                    // A folder that cannot be cleared (a locked file, no rights) stops the install
                    // before any file is moved, instead of trying again without end.
                    throw new IOException($"Cannot clear the old files folder {oldDir}.", ex);
                }
            }

            return oldDir;
        }

        private static bool ConfirmOverwrite(string filePath, string oldDir, string targetDirectory)
        {
            // For target C:\App and file C:\App\lib\a.dll the relative part is lib\a.dll, which
            // gives C:\App\Old\lib\a.dll.
            var relative = Path.GetRelativePath(targetDirectory, filePath);
            var dest = Path.Combine(oldDir, relative);

            var destDirectory = Path.GetDirectoryName(dest);

            if (!Directory.Exists(destDirectory))
            {
                Directory.CreateDirectory(destDirectory);
            }

            // The existing file is moved rather than deleted, so the previous copy stays in Old.
            // Returning true lets FastZip write the new entry in its place.
            File.Move(filePath, dest);
            return true;
        }
    }
}
