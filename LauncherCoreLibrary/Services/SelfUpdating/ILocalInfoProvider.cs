/*
 * Exposes the installed version as a Version, along with a directory string.
 */
using System;

namespace LauncherCoreLibrary.Services.SelfUpdating
{
    public interface ILocalInfoProvider
    {
        Version InstalledVersion { get; }
        String Directory { get;  }
    }
}
