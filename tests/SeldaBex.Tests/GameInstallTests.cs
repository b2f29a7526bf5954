/*
 * Checks the game update queue against the in-process backend: alpha, a made-up game that fails,
 * and beta are queued and must run one at a time, and the failure must not stop the queue. A gate
 * holds the first download at its first Progress change until all three are queued, so the queue
 * and the downloads list can be checked before anything ends. UpdateBegun hooks each procedure to
 * record whether the one before it had stopped running when it started, and to count down a
 * three-count latch on Completed or Failed. The end checks the installed file, the stored versions
 * and the removal of one game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using SeldaBex.Modules.Downloads.ViewModels;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Installs queued one after another, listed by the downloads screen, and their removal.
    /// </summary>
    public class GameInstallTests
    {
        [Fact]
        public void InstallsQueuedGamesInTurnMovesOnAfterAFailureAndRemovesAGame()
        {
            using var server = Backend.Start();
            using var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri);
            var store = app.Resolve<IStoreService>();
            // Update fills Games, whose first two entries are taken as alpha_quest and
            // beta_racing.
            store.Update();
            var alpha = store.Games[0];
            var beta = store.Games[1];
            // Not from the store, so it has no build to download and is expected to fail.
            var missing = new GameV2 { UnicName = "missing", GameFolderName = "Missing", Version = "1.0.0" };

            var updater = app.Resolve<IGameUpdaterService>();
            var downloads = app.Resolve<DownloadsViewModel>();
            var listed = new List<string[]>();
            downloads.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(DownloadsViewModel.Downloads))
                    lock (listed) listed.Add(downloads.Downloads.Select(p => p.Game.UnicName).ToArray());
            };

            var ends = new List<string>();
            var startedAfterTheOneBefore = new List<bool>();
            var procedures = new List<UpdateProcedure>();
            var gate = new ManualResetEventSlim();
            // One count per queued game, taken by either Completed or Failed.
            var ended = new CountdownEvent(3);
            Exception failure = null;
            // Raised before the procedure starts, so every handler sees its whole run.
            updater.UpdateBegun += (s, procedure) =>
            {
                // Taken when this procedure begins, so it is the procedure queued just before it.
                var before = procedures.LastOrDefault();
                procedures.Add(procedure);
                var name = procedure.Game.UnicName;
                procedure.PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == nameof(UpdateProcedure.IsRunning) && procedure.IsRunning)
                        lock (ends) startedAfterTheOneBefore.Add(before == null || !before.IsRunning);
                    // The first download holds until all three are queued.
                    if (e.PropertyName == nameof(UpdateProcedure.Progress))
                        gate.Wait(TimeSpan.FromSeconds(10));
                };
                procedure.Completed += (o, e) => { lock (ends) ends.Add("completed " + name); ended.Signal(); };
                procedure.Failed += (o, e) => { lock (ends) ends.Add("failed " + name); failure = e; ended.Signal(); };
            };
            foreach (var game in new[] { alpha, missing, beta })
                updater.UpdateGame(game);
            // beta_racing is already queued, so a second request is refused with null.
            Assert.Null(updater.UpdateGame(beta));
            Assert.Equal(new[] { "alpha_quest", "missing", "beta_racing" }, downloads.Downloads.Select(p => p.Game.UnicName));
            Assert.True(downloads.HasDownloads);
            Assert.True(procedures[0].IsRunning);
            // The third procedure waits while the first is held at the gate.
            Assert.False(procedures[2].IsRunning);
            gate.Set();

            Assert.True(ended.Wait(TimeSpan.FromSeconds(20)), "the queue did not finish");
            // Sorted, so only which games completed and which failed is checked, not the order
            // they ended in.
            Assert.Equal(new[] { "completed alpha_quest", "completed beta_racing", "failed missing" }, ends.OrderBy(x => x));
            // Each started only once the one before it had ended.
            Assert.Equal(new[] { true, true, true }, startedAfterTheOneBefore);
            Assert.NotNull(failure);
            Assert.Empty(updater.UpdatesQueue);
            Assert.False(downloads.HasDownloads);
            // The list grows to three as games are queued, then shrinks one by one; the empty
            // string is the joined empty list.
            Assert.Equal(new[] { "alpha_quest", "alpha_quest,missing", "alpha_quest,missing,beta_racing", "missing,beta_racing", "beta_racing", "" },
                listed.Select(l => string.Join(",", l)));

            var folder = Helper.GetGameContentFolder(alpha.UnicName);
            // The installed file must match the 1.0.0 build file the server holds for alpha.
            Assert.Equal(File.ReadAllText(Path.Combine(server.DataFolder, "content/Launcher/Games/AlphaQuest/Builds/1.0.0/game.sh")),
                File.ReadAllText(Path.Combine(folder, "game.sh")));
            Assert.Equal(new Version(1, 0, 0), store.GetVersion(alpha));
            Assert.Equal(new Version(1, 2, 0), store.GetVersion(beta));
            // A game that failed to install has no stored version.
            Assert.Null(store.GetVersion(missing));

            // Removing deletes the files and the version, and tells the store's readers.
            var updated = 0;
            store.Updated += (s, e) => updated++;
            store.Remove(alpha);
            Assert.False(Directory.Exists(folder));
            Assert.Null(store.GetVersion(alpha));
            Assert.Equal(new Version(1, 2, 0), store.GetVersion(beta));
            // Removing one game raises Updated exactly once.
            Assert.Equal(1, updated);
        }
    }
}
