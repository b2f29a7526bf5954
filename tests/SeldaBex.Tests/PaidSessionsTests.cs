/*
 * Covers paid play against the backend. Running a game opens a row in SessionsDatabase. The
 * tariffication module's loop charges the wallet once past the free minute. Quitting closes the
 * session and uploads it together with the local balance. Pings from a known game to the notifies
 * server open a session, which closes once the pings stop. It also checks that tariffs saved
 * encrypted in a .dat file are read back when the backend is down, and how the sessions screen
 * reduces a session's sum by discount and rating.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ApiSeldaBex.Entities;
using ApiServer;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.GameNotifiesServer;
using LauncherCoreLibrary.Services.Tarification;
using LauncherCoreLibrary.Services.Wallet;
using SeldaBex.Modules.GameTariffication;
using SeldaBex.Modules.GameTariffication.Services;
using SeldaBex.Modules.GameTariffication.ViewModels;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Paid sessions (record, charge, close, upload, tariffs), and a session's sum on the
    /// sessions screen.
    /// </summary>
    public class PaidSessionsTests
    {
        [Fact]
        public async Task PlayOpensChargesClosesAndUploadsASessionAndStorePingsOpenOne()
        {
            using var server = Backend.Start();
            using var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri);
            var store = app.Resolve<IStoreService>();
            store.Update();
            var alpha = store.Games.Single(g => g.UnicName == "alpha_quest");
            var wallet = app.Resolve<IWalletService>();
            wallet.ChangeBalance(1000);
            var runtime = app.Resolve<IGameRuntimeService>();
            // Resolved before the game starts because the session row checked next must exist once
            // the game is running.
            app.Resolve<SessionsManager>();
            try
            {
                using (var db = new SessionsDatabase())
                {
                    // A session of a game with no tariff, charged first: the others are still charged.
                    db.Sessions.Add(new SessionData { GameUnicName = "retired_game", StartedOn = DateTime.Now.AddMinutes(-2).Ticks });
                    db.SaveChanges();
                }
                _ = runtime.CalcRunTimeAsync(alpha, GameScript.Start(alpha));
                using (var db = new SessionsDatabase())
                {
                    // Exactly one session exists for alpha, and it is still open.
                    var opened = db.Sessions.Single(x => x.GameUnicName == alpha.UnicName);
                    Assert.Equal(alpha.UnicName, opened.GameUnicName);
                    Assert.False(opened.IsClosed);
                    // Started two minutes ago, before the charging loop first sees it: past the free minute.
                    opened.StartedOn = DateTime.Now.AddMinutes(-2).Ticks;
                    db.SaveChanges();
                }
                // The module starts only after StartedOn has been moved back, so its charging loop
                // first sees a session two minutes old.
                new GameTarifficationModule().OnInitialized(app.Container);

                TestApp.WaitUntil(() => wallet.Balance < 1000);
                GameScript.Stop(alpha);
                // IsSended turns true once the game has quit, its session has closed and the
                // session has been uploaded. A new database on each poll reads the row afresh.
                TestApp.WaitUntil(() => { using var db = new SessionsDatabase(); return db.Sessions.Single(x => x.GameUnicName == alpha.UnicName).IsSended; });
            }
            finally
            {
                GameScript.Stop(alpha);
            }

            using (var db = new SessionsDatabase())
            {
                var session = db.Sessions.Single(x => x.GameUnicName == alpha.UnicName);
                // The tariff-less session is closed by hand, so the final all-closed wait depends
                // only on gamma's session.
                db.Sessions.Single(x => x.GameUnicName == "retired_game").IsClosed = true;
                db.SaveChanges();
                Assert.True(session.IsClosed);
                // The wallet's whole drop equals alpha's paid sum, so the session of the game with
                // no tariff cost nothing.
                Assert.Equal(1000 - wallet.Balance, session.Payded, 20);
                // The charge is 60 per hour over GameTime in milliseconds: 120000 ms gives 60/3600
                // × 120 = 2.
                Assert.Equal(60m / 3600 * session.GameTime / 1000, session.Payded, 3);
            }
            Assert.Equal(alpha.UnicName, server.UploadedSessions.Single().GameUnicName);
            Assert.Equal(wallet.BalanceShort, server.LastLocalBalance);

            var notifies = app.Resolve<IGameNotifiesServer>();
            notifies.Start();
            try
            {
                using var http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:3253") };
                // A game the launcher does not know is refused with 403, while a known one gets a
                // plain Pong.
                Assert.Equal(HttpStatusCode.Forbidden, (await http.GetAsync("/ping?unicName=unknown_game&hasActive=True")).StatusCode);
                Assert.Equal("Pong", await http.GetStringAsync("/ping?unicName=gamma_puzzle&hasActive=True"));
            }
            finally
            {
                notifies.Stop();
            }
            using (var db = new SessionsDatabase())
                Assert.Equal(new[] { "gamma_puzzle" }, db.Sessions.Where(x => !x.IsClosed).Select(x => x.GameUnicName).ToArray());
            // Its pings stopped: the game has quit, and its session is closed.
            TestApp.WaitUntil(() => { using var db = new SessionsDatabase(); return db.Sessions.All(x => x.IsClosed); }, 40);
        }

        [Fact]
        public void TariffsSavedEncryptedAreReadBackOffline()
        {
            // The file is addressed by relative name, so it resolves in whichever TestApp's folder
            // is current, as the copy from online's folder shows.
            const string file = "SeldaBex.Modules.GameTariffication.dat";
            using var server = Backend.Start();
            using var online = new TestApp(server.ApiBaseUri, server.ContentBaseUri);
            Assert.Equal(90m, online.Resolve<ITarifsService>().GetTariff("beta_racing"));
            // The interface and the concrete type resolve to one instance.
            Assert.Same(online.Resolve<TarifsService>(), online.Resolve<ITarifsService>());
            // The tariff's game name is absent from the file's text, so the tariffs are not stored
            // as plain text.
            Assert.DoesNotContain("beta_racing", File.ReadAllText(file));
            // With the backend stopped, the offline app can only read the copied file.
            server.Stop();

            using var offline = new TestApp(server.ApiBaseUri, server.ContentBaseUri);
            // The file is copied before the service is first resolved, so the service finds it in
            // place when it loads.
            File.Copy(Path.Combine(online.Folder, file), file);
            Assert.Equal(90m, offline.Resolve<ITarifsService>().GetTariff("beta_racing"));
        }

        [Fact]
        public void SessionSumTakesOffTheRegionalDiscountAndTheRating()
        {
            var session = new SessionData { Payded = 120 };
            // No user loaded: no discount, rating 1.
            Assert.Equal(120m, new SessionDataVM(session, 0, 1).SumInRub);
            // The discount divides: 120 / (1 + 0.2) = 100, not 120 × 0.8 = 96.
            Assert.Equal(100m, new SessionDataVM(session, 0.2, 1).SumInRub);
            // The rating divides as well: 120 / 1.5 = 80.
            Assert.Equal(80m, new SessionDataVM(session, 0, 1.5).SumInRub);
        }
    }
}
