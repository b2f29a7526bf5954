/*
 * Exposes the target folders as an enumerable sequence of strings.
 */
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    public interface ITargetFolderProvider
    {
        IEnumerable<string> TargetFolders { get; }
    }
}
