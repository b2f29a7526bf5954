/*
 * Registers the game-notifies web server as one shared instance, resolves it once the module is
 * initialized, and stops it when the module is disposed.
 */
using LauncherCoreLibrary.Services.GameNotifiesServer;
using Prism.Ioc;
using Prism.Modularity;
using System;

namespace SeldaBex.Modules.GameNotifies
{
    public class GameNotifiesModule : IModule, IDisposable
    {
        private IGameNotifiesServer _server;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            _server = containerProvider.Resolve<IGameNotifiesServer>();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Because it is a singleton, every resolve of the interface yields this same server
            // instance.
            containerRegistry.RegisterSingleton<IGameNotifiesServer, Services.GameNotifiesWebServer>();
        }

        public void Dispose()
        {
            _server.Stop();
        }
    }
}
