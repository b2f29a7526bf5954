using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using SeldaBex.Modules.Accounts.Services;

namespace SeldaBex.Modules.Accounts
{
    public partial class AccountsModule : IModule
    {
        /// <summary>
        /// No startup work happens here once the container is ready.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One account and one help panel state for the whole launcher.
            containerRegistry.RegisterSingleton<AccountService>();
        }
    }
}
