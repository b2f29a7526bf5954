/*
 * Menu service whose base receives the name "DownloadsView".
 */
using LauncherCoreLibrary.Services;

namespace SeldaBex.Modules.Downloads.Services
{
    public class DownloadsMenuService : MenuServiceBase
    {
        public DownloadsMenuService() : base("DownloadsView")
        {
        }
    }
}
