using System.Net.Http;
using ApiServer;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Impls;
using Prism.Regions;
using SeldaBex.Modules.Api;
using SeldaBex.Modules.GameTariffication.Services;
using SeldaBex.Modules.GameUpdating;
using SeldaBex.Modules.Preparation.Services;
using SeldaBex.Modules.UserInfo;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The backend stand-in started in-process, and the app joined to it as the program joins it.
    /// </summary>
    internal static class Backend
    {
        /// <summary>
        /// Starts the stand-in and asks it once, so that its first answer, slow while the server's
        /// code is compiled, does not count against the client's 3 s reachability check.
        /// </summary>
        public static ApiServerApp Start()
        {
            var server = ApiServerApp.Start("http://127.0.0.1:0");
            using var http = new HttpClient();
            http.GetStringAsync(server.ApiBaseUri + "/time").GetAwaiter().GetResult();
            return server;
        }

        /// <summary>
        /// ApiModule, GameUpdatingModule and UserInfoModule, the store as the app registers it, and
        /// the services PreparationModule and GameTarifficationModule register (their RegisterTypes
        /// also register WPF views, which do not load here). The same folder again is a second start.
        /// </summary>
        public static TestApp App(ApiServerApp server, string folder = null)
        {
            var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri, folder)
                .With(new ApiModule(), new GameUpdatingModule(), new UserInfoModule());
            app.Container.RegisterSingleton<IStoreService, StoreService>();
            app.Container.RegisterSingleton<IPrepareService, PrepareService>();
            app.Container.RegisterSingleton<TarifsService>();
            app.Container.RegisterInstance<IRegionManager>(new RecordingRegionManager());
            return app;
        }
    }
}
