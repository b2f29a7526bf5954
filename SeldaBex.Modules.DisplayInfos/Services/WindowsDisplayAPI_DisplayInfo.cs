/*
 * Lists display names from the Windows Display API, querying again and building a new list on
 * every AllDisplays read.
 */
using LauncherCoreLibrary.Services;

using System.Collections.Generic;
using System.Linq;

using WindowsDisplayAPI;

namespace SeldaBex.Modules.DisplayInfos.Services
{
    public class WindowsDisplayAPI_DisplayInfo : IDisplayInfo
    {
        public List<string> AllDisplays => Display.GetDisplays().Select(x => x.DisplayName).ToList();
    }
}
