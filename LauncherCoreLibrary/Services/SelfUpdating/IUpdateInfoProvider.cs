/*
 * Describes an update: its version, package link, executable file name and change log link.
 */
using System;

namespace LauncherCoreLibrary.Services.SelfUpdating
{
    public interface IUpdateInfoProvider
    {
        Version Version { get; }
        String PackageLink { get; }
        String ExeFileName { get; }
        String ChangeLogLink { get; }
    }
}
