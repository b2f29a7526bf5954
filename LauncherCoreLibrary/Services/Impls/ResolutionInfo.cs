/*
 * Supplies a fixed list of game resolution strings.
 */
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services.Impls
{
    public class ResolutionInfo: IResolutionInfo
    {
        public List<string> AvailableGameResolutions
        {
            get
            {
                // Builds a new list on each read, so a caller's changes don't carry over to later
                // reads.
                return new List<string>() { "1920x1080", "1366x768"};
            }
        }
    }
}
