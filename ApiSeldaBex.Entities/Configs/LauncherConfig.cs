/*
 * Top-level launcher configuration: a list of GameOld records plus the launcher's package
 * information.
 */
using System.Collections.Generic;

namespace ApiSeldaBex.Entities.Configs
{
    public class LauncherConfig
    {
        public List<GameOld> Games { get; set; }
        public LauncherInfo LauncherInfo { get; set; }
    }
}
