/*
 * Contract for installing an update package from a path into a target directory.
 */
using System;
namespace LauncherCoreLibrary.Services.SelfUpdating
{
    public interface IUpdateInstaller
    {
        void InstallUpdate(String packagePath, String targetDirectory);
    }
}
