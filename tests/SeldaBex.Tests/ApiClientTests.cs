/*
 * Drives one API client through a live run against the in-process backend and then through two
 * offline states: the server stopped under a running client, and a fresh start against the stopped
 * server. The first TestApp's folder is kept so the second start reuses it and can read what the
 * first run saved. The assertions pin the exact data the backend serves, and they require every
 * offline call to give null, false or NetworkError without throwing.
 */
using System.Collections.Generic;
using System.Linq;
using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.KeyActivationResults.Enums;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.SelfUpdating;
using SeldaBex.Modules.Api.Services;
using SeldaBex.Modules.GameTariffication.Services;
using SeldaBex.Modules.UserInfo.Services;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The API client (ApiModule's registrations) against the backend stand-in, and its offline answers.
    /// </summary>
    public class ApiClientTests
    {
        [Fact]
        public void ReadsLauncherInfoGamesTariffsUserAndUploadsSessionsThenAnswersOfflineWhenStopped()
        {
            using var server = Backend.Start();
            // Declared outside the first using block so the second TestApp can be built on the
            // same folder.
            string folder;
            using (var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri))
            {
                folder = app.Folder;
                var api = app.Resolve<IApiService>();
                Assert.True(api.IsInternetAvailable);

                var info = app.Resolve<IUpdateInfoProvider>();
                Assert.Equal(new System.Version(1, 0, 0, 0), info.Version);
                Assert.Equal("Launcher/Package/1.0.0.0/launcher.zip", info.PackageLink);
                Assert.Equal("SeldaBex.exe", info.ExeFileName);

                // The whole sequence is compared, so the order of the games matters as well as the
                // names.
                Assert.Equal(new[] { "alpha_quest", "beta_racing", "gamma_puzzle" }, api.GetGames().Select(g => g.UnicName));
                Assert.Equal(60m, app.Resolve<TarifsService>().GetTariff("alpha_quest"));

                var user = app.Resolve<UserInfoService>();
                Assert.Equal("Test Player", user.Name);

                var session = new SessionData { Id = 7, GameUnicName = "alpha_quest", GameTitle = "Alpha Quest", IsClosed = true, GameTime = 90000, Payded = 15 };
                Assert.True(api.UploadSessions(new List<SessionData> { session }, 500));
                var uploaded = Assert.Single(server.UploadedSessions);
                // The literals are typed long and decimal so that both tuples have the same
                // element types and the comparison is by value.
                Assert.Equal(("alpha_quest", 90000L, 15m), (uploaded.GameUnicName, uploaded.GameTime, uploaded.Payded));
                // The second argument of UploadSessions reaches the server as the local balance.
                Assert.Equal(500, server.LastLocalBalance);

                // A cookie is read by its own name; one not set reads null.
                ((ApiService)api).AddCookie("lang", "en");
                Assert.Equal("en", api.GetCookie("lang"));
                Assert.Null(api.GetCookie("j"));

                // The server goes away while the client still holds it reachable: no call throws.
                server.Stop();
                // With the server gone, the time comes back within the last minute of the local
                // clock. The upper bound is read after the call, so a value taken from
                // DateTime.Now inside the call still fits.
                Assert.InRange(((ApiService)api).GetServerTime(), System.DateTime.Now.AddMinutes(-1), System.DateTime.Now);
                Assert.Null(api.GetGames());
                Assert.Null(api.GetUserInfo());
                Assert.False(api.UploadSessions(new List<SessionData> { session }, 500));
            }

            // A start with the server stopped: the offline answers, the tariffs from their saved file.
            using (var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri, folder))
            {
                var api = app.Resolve<IApiService>();
                Assert.False(api.IsInternetAvailable);
                // Offline, no update info can be read, so Version is null rather than a default.
                Assert.Null(app.Resolve<IUpdateInfoProvider>().Version);
                Assert.Null(api.GetGames());
                Assert.Null(api.GetTarifs());
                Assert.Null(api.GetUserInfo());
                Assert.False(api.UploadSessions(new List<SessionData>(), 0));
                // A failed key activation is reported as a result with NetworkError, not as an
                // exception.
                Assert.Equal(KeyActivationResultType.NetworkError, api.ActivateKey("KEY-1", 0).ResultType);
                Assert.False(api.ActivateGameKey("KEY-2").Success);
                Assert.Null(api.SendAuthGet("auth/check"));

                // The same 60 as in the live run, although the server is down, so the value must
                // come from the first run's folder.
                Assert.Equal(60m, app.Resolve<TarifsService>().GetTariff("alpha_quest"));
                var user = app.Resolve<UserInfoService>();
                // Offline, the user has no name and the rating falls back to 1.0.
                Assert.Null(user.Name);
                Assert.Equal(1.0, user.Rating);
            }
        }
    }
}
