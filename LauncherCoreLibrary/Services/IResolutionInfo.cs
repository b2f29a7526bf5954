/*
 * Exposes the available game resolutions as a list of strings.
 */
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    public interface IResolutionInfo
    {
        List<string> AvailableGameResolutions { get; }
    }
}
