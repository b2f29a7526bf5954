/*
 * Exposes the names of all displays as a list of strings.
 */
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    public interface IDisplayInfo
    {
        List<string> AllDisplays { get; }
    }
}
