using Prism.Regions;
using Unity;

namespace LauncherCoreLibrary.Services
{
    /// <summary>
    /// A menu entry that shows its view in the launcher's content region.
    /// </summary>
    public abstract class MenuServiceBase : IMenuService
    {
        private readonly string _viewName;

        /// <summary>
        /// Set by the container through property injection.
        /// </summary>
        [Dependency]
        public IRegionManager RegionManager { get; set; }

        protected MenuServiceBase(string viewName)
        {
            _viewName = viewName;
        }

        public void ShowContent()
        {
            RegionManager.RequestNavigate("LauncherContent", _viewName);
        }
    }
}
