/*
 * Runs IPrepareService's preparation, and its store-file update alone, waiting for Completed while
 * recording progress and the completing thread. The store must fill with three games, and every
 * poster and image must land in the cache byte for byte. Progress runs 0 to 9 of 9 and ends at
 * 100%, PrepareViewModel holds the last report and user info loads. A second pass fetches only
 * images whose files are missing. With the backend stopped, a new app in the same folder still
 * lists the games, with nothing to download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using SeldaBex.Modules.Preparation.ViewModels;
using SeldaBex.Modules.UserInfo.Services;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Preparation after sign-in fills the store and the image cache, reporting progress.
    /// </summary>
    public class PreparationTests
    {
        private sealed class Run
        {
            public readonly List<UpdateProgressEventArs> Progress = new();
            /// <summary>
            /// Continuations run asynchronously, so code waiting on the task never runs inline on
            /// the thread that raised Completed.
            /// </summary>
            public readonly TaskCompletionSource Completed = new(TaskCreationOptions.RunContinuationsAsynchronously);
            /// <summary>
            /// CallerThread is taken when Run is built on the test thread, and CompletedThread is
            /// set by the Completed handler.
            /// </summary>
            public int CallerThread = Environment.CurrentManagedThreadId, CompletedThread;
        }

        private static Run Prepare(TestApp app, bool filesOnly = false)
        {
            var prepare = app.Resolve<IPrepareService>();
            var run = new Run();
            // Progress may be reported from the background work, so additions are locked.
            prepare.ProgressChanged += (s, e) => { lock (run.Progress) run.Progress.Add(e); };
            prepare.Completed += (s, e) => { run.CompletedThread = Environment.CurrentManagedThreadId; run.Completed.TrySetResult(); };
            if (filesOnly) prepare.BeginUpdateStoreFiles(); else prepare.BeginPrepare();
            // The run is bounded at twenty seconds and fails with a message instead of hanging.
            Assert.True(run.Completed.Task.Wait(TimeSpan.FromSeconds(20)), "Completed was not raised");
            return run;
        }

        [Fact]
        public void FillsTheStoreDownloadsUncachedImagesReportsProgressAndStartsOfflineFromTheCache()
        {
            using var server = Backend.Start();
            string folder;
            using (var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri))
            {
                folder = app.Folder;
                var userInfo = app.Resolve<UserInfoService>();
                var userReceived = new ManualResetEventSlim();
                userInfo.UserInfoLoaded += u => userReceived.Set();
                var viewModel = app.Resolve<PrepareViewModel>();

                var run = Prepare(app);
                // Completed is raised on a different thread from the one that called the Begin
                // method.
                Assert.NotEqual(run.CallerThread, run.CompletedThread);
                Assert.Equal(("Main", "PrepareView"), Assert.Single(app.Regions.Navigations));

                var games = app.Resolve<IStoreService>().Games;
                Assert.Equal(3, games.Count);
                // Each game's poster plus its images gives nine files in all, matching the
                // progress total.
                var images = games.SelectMany(g => g.Images.Prepend(g.Poster)).ToList();
                Assert.All(images, i => Assert.Equal(File.ReadAllBytes(Path.Combine(server.DataFolder, "content", i.Link)), File.ReadAllBytes(Helper.GetImageFile(i))));

                var last = run.Progress.Last();
                Assert.Equal((9, 9, 100.0), (last.Current, last.Total, last.Percentage));
                // Ten reports with total 9 arrive in order with Current 0 through 9, so a report
                // is made before the first download too.
                Assert.Equal(Enumerable.Range(0, 10), run.Progress.Where(p => p.Total == 9).Select(p => p.Current));
                Assert.Same(last, viewModel.Progress);
                Assert.True(userReceived.Wait(TimeSpan.FromSeconds(5)));
                Assert.Equal("Test Player", userInfo.Name);

                // Only what is not cached is downloaded again.
                var missing = Helper.GetImageFile(games[1].Poster);
                var kept = Helper.GetImageFile(games[0].Poster);
                File.Delete(missing);
                File.WriteAllText(kept, "cached");
                // Only the deleted poster is fetched, and the overwritten one counts as cached
                // because its file exists, whatever it holds.
                Assert.Equal(1, Prepare(app, filesOnly: true).Progress.Last().Total);
                Assert.True(File.Exists(missing));
                Assert.Equal("cached", File.ReadAllText(kept));

                // A bare file name is written in the current folder.
                app.Resolve<IRemoteContentService>().DownloadFile(games[0].Poster.Link, "poster.png");
                Assert.Equal(File.ReadAllBytes(Path.Combine(server.DataFolder, "content", games[0].Poster.Link)), File.ReadAllBytes("poster.png"));
            }

            // The backend is stopped and a new app reuses the first app's folder, so the store and
            // images can only come from the cache.
            server.Stop();
            using (var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri, folder))
            {
                var run = Prepare(app);
                Assert.Equal(new[] { "Alpha Quest", "Beta Racing", "Gamma Puzzle" }, app.Resolve<IStoreService>().Games.Select(g => g.Title));
                // A total of 0 means the offline pass found nothing to download.
                Assert.Equal(0, run.Progress.Last().Total);
            }
        }
    }
}
