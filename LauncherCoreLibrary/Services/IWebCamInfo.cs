/*
 * Exposes the names of all cameras as a list of strings.
 */
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    public interface IWebCamInfo
    {
        List<string> AllCameras { get; }
    }
}
