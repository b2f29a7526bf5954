/*
 * Returns the device name of each screen WpfScreenHelper reports; marked obsolete in favour of the
 * Windows Display API implementation.
 */
using LauncherCoreLibrary.Services;
using System;
using System.Collections.Generic;
using System.Linq;

using WpfScreenHelper;

namespace SeldaBex.Modules.DisplayInfos.Services
{
    [Obsolete("Use WindowsDisplayAPI_DisplayInfo")]
    public class DisplayInfo : IDisplayInfo
    {
        public List<string> AllDisplays => Screen.AllScreens.Select(x => x.DeviceName).ToList();
    }
}
