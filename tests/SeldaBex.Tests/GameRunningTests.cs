using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ApiSeldaBex.Entities.Configs;
using ApiServer;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Extensions;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using Prism.Services.Dialogs;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Running a game through GameRunnerService, with the dialogs it asks for and the play
    /// time GameRuntimeService counts.
    /// </summary>
    public class GameRunningTests
    {
        [Fact]
        public void RunAsksForPaymentLowBalanceAndClosingThenCountsPlayTime()
        {
            using var server = Backend.Start();
            using var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri);
            var store = app.Resolve<IStoreService>();
            store.Update();
            var alpha = store.Games.Single(g => g.UnicName == "alpha_quest");
            var beta = store.Games.Single(g => g.UnicName == "beta_racing");
            var gamma = store.Games.Single(g => g.UnicName == "gamma_puzzle");
            var settings = app.Resolve<IGameRunSettings>();
            settings.Display = 1;
            settings.Webcam = "USB cam 0";
            var wallet = app.Resolve<IWalletService>();
            var walletShown = 0;
            wallet.ShowRequested += () => walletShown++;
            var runtime = app.Resolve<IGameRuntimeService>();
            var changed = new TaskCompletionSource<GameRunTimeChangedEventArgs>();
            runtime.RuntimeChanged += (s, e) =>
            {
                if (e.Game.UnicName == alpha.UnicName)
                    changed.TrySetResult(e);
            };
            var runner = app.Resolve<IGameRunnerService>();
            var alphaFolder = GameScript.Write(alpha);
            GameScript.Write(beta);
            var timeFile = Helper.GetGameTimeFile(alpha.UnicName);
            Directory.CreateDirectory(Path.GetDirectoryName(timeFile));
            File.WriteAllText(timeFile, 12.5.ToString());
            try
            {
                GameScript.WaitCooldown();
                app.Dialogs.Answer = ButtonResult.OK;
                Assert.False(runner.TryRunGame(alpha));
                Assert.Equal(new[] { DialogServiceExtensions.RequiredPaymentDialog }, app.Dialogs.Shown);
                Assert.Equal(1, walletShown);

                GameScript.WaitCooldown();
                wallet.ChangeBalance(100);
                app.Dialogs.Answer = ButtonResult.No;
                runner.TryRunGame(alpha);
                Assert.Equal(DialogServiceExtensions.LowBalanceDialog, app.Dialogs.Shown[1]);
                var args = Path.Combine(alphaFolder, "args.txt");
                TestApp.WaitUntil(() => File.Exists(args) && File.ReadAllText(args).EndsWith("\n"));
                var settingsFile = Path.Combine(Environment.CurrentDirectory, "AvatarsSelector", "Settings.json");
                Assert.Equal($"-monitor\n2\nwebcam=USB cam 0\nlanguage=en-US\nunic=alpha_quest\nsettingsFile={settingsFile}\n", File.ReadAllText(args));

                Assert.False(runner.TryRunGame(beta));
                Assert.Equal(2, app.Dialogs.Shown.Count);

                // Closing the running games, two of them started outside the runner (beta among them):
                // they are ended, their play time counted, and beta starts anew from the runner.
                _ = runtime.CalcRunTimeAsync(beta, GameScript.Start(beta));
                _ = runtime.CalcRunTimeAsync(gamma, GameScript.Start(gamma));
                GameScript.WaitCooldown();
                wallet.ChangeBalance(1000);
                app.Dialogs.Answer = ButtonResult.Yes;
                Assert.False(runner.TryRunGame(beta));
                Assert.Equal(DialogServiceExtensions.ClosePreviewsGameDialog, app.Dialogs.Shown.Last());
                Assert.Equal(3, app.Dialogs.Shown.Count);

                Assert.True(changed.Task.Wait(10000));
                Assert.Equal(alpha.UnicName, changed.Task.Result.Game.UnicName);
                Assert.InRange(changed.Task.Result.Runtime, 12.5, 13);
                Assert.Equal(changed.Task.Result.Runtime.ToString(), File.ReadAllText(timeFile));
                var betaArgs = Path.Combine(Helper.GetGameContentFolder(beta.UnicName), "args.txt");
                TestApp.WaitUntil(() => File.Exists(betaArgs) && File.ReadAllText(betaArgs).Contains("unic=beta_racing"));
                Assert.Equal(new[] { beta.UnicName }, runtime.RunnedGamesUnicNames);
            }
            finally
            {
                GameScript.Stop(alpha);
                GameScript.Stop(beta);
                GameScript.Stop(gamma);
            }
        }
    }

    /// <summary>
    /// A game's executable for the tests: it writes its arguments, one a line, into args.txt and
    /// runs until a file "stop" appears beside it. The launcher finds a game's processes by the
    /// executable's name without its extension, as Windows names them, so the loop runs in a copy
    /// of sh of that name, in the same process.
    /// </summary>
    internal static class GameScript
    {
        public static string Write(GameV2 game)
        {
            var folder = Helper.GetGameContentFolder(game.UnicName);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, game.Executable);
            var name = Path.GetFileNameWithoutExtension(game.Executable);
            File.Copy("/bin/sh", Path.Combine(folder, name), true);
            File.WriteAllText(path, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > args.txt\nexec ./{name} -c 'while [ ! -f stop ]; do sleep 0.05; done'\n");
            foreach (var file in new[] { path, Path.Combine(folder, name) })
                File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return folder;
        }

        public static Process Start(GameV2 game)
        {
            var folder = Write(game);
            return Process.Start(new ProcessStartInfo(Path.Combine(folder, game.Executable)) { WorkingDirectory = folder });
        }

        public static void Stop(GameV2 game)
        {
            var folder = Helper.GetGameContentFolder(game.UnicName);
            if (Directory.Exists(folder))
                File.WriteAllText(Path.Combine(folder, "stop"), "");
        }

        /// <summary>
        /// The runner refuses requests for three seconds after its creation and after each accepted request.
        /// </summary>
        public static void WaitCooldown() => Thread.Sleep(3100);
    }
}
