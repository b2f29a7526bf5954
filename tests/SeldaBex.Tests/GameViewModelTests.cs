/*
 * Drives one GameViewModel against the test backend through its life: installing through
 * UpdateCommand, running through RunCommand after a low-balance dialog, toggling the favourite and
 * removing on the dialog's Yes. A second card built during the download must share the updater's
 * running UpdateProcedure. A gate holds the download's progress until that card has been checked.
 * Every State change is recorded so the whole sequence can be compared at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ApiServer;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Extensions;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Tarification;
using LauncherCoreLibrary.Services.Wallet;
using LauncherCoreLibrary.ViewModels;
using Prism.Services.Dialogs;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// One game of the games list, as GamesViewModel builds it.
    /// </summary>
    public class GameViewModelTests
    {
        [Fact]
        public void GameInstallsRunsTogglesFavouriteAndIsRemovedOnYes()
        {
            using var server = Backend.Start();
            using var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri);
            var store = app.Resolve<IStoreService>();
            store.Update();
            var alpha = store.Games.Single(g => g.UnicName == "alpha_quest");
            app.Resolve<IWalletService>().ChangeBalance(100);
            var favorites = app.Resolve<IFavoritesService>();
            var updater = app.Resolve<IGameUpdaterService>();
            // Each call builds a fresh card from the same shared services. Anything the card must
            // show that it did not start itself, such as a running download, has to come from
            // those services.
            GameViewModel Card() => new GameViewModel(store, alpha, updater, app.Resolve<IGameRunnerService>(),
                favorites, app.Dialogs, app.Resolve<IGameRuntimeService>(), app.Resolve<ITarifsService>());
            var game = Card();
            var states = new List<GameState>();
            game.PropertyChanged += (s, e) =>
            {
                // Only State changes are kept, in order. The lock guards the list in case the
                // change is raised off the test thread.
                if (e.PropertyName == nameof(GameViewModel.State))
                    lock (states) states.Add(game.State);
            };

            // The download holds until a card built meanwhile, as a rebuilt list builds it, has been checked.
            var gate = new ManualResetEventSlim();
            // Every progress change of any procedure the updater begins blocks on the gate for up
            // to ten seconds. Without it the install could finish before the second card is built,
            // and the Updating check would fail.
            updater.UpdateBegun += (s, procedure) => procedure.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(UpdateProcedure.Progress))
                    gate.Wait(TimeSpan.FromSeconds(10));
            };
            Assert.False(game.IsInstalled);
            game.UpdateCommand.Execute(null);
            var rebuilt = Card();
            Assert.Equal(GameState.Updating, rebuilt.State);
            // Same instance: the rebuilt card picks up the procedure already running rather than
            // starting its own.
            Assert.Same(game.Procedure, rebuilt.Procedure);
            gate.Set();
            // Both cards have to return to None, and the rebuilt one's procedure is cleared too.
            TestApp.WaitUntil(() => game.State == GameState.None && rebuilt.State == GameState.None);
            Assert.True(game.IsInstalled);
            Assert.Null(rebuilt.Procedure);
            Assert.False(game.HasUpdate);
            Assert.True(File.Exists(Path.Combine(Helper.GetGameContentFolder(alpha.UnicName), "readme.txt")));
            // Changing the store's version away from the installed one turns HasUpdate on without
            // a reinstall.
            store.SetVersion(alpha.UnicName, new Version(0, 9));
            Assert.True(game.HasUpdate);

            // Low balance answered No starts the game from the dialog's answer.
            GameScript.Write(alpha);
            // Waits out the runner's cooldown so this run is not refused.
            GameScript.WaitCooldown();
            var runEnabled = false;
            // Tracks CanExecute at every change: it goes false while the game starts and true
            // again once the game has ended.
            game.RunCommand.CanExecuteChanged += (s, e) => runEnabled = game.RunCommand.CanExecute(null);
            app.Dialogs.Answer = ButtonResult.No;
            try
            {
                game.RunCommand.Execute(null);
                // Execute returns while the game process is still running, so the card is
                // mid-start and the command is disabled.
                Assert.Equal(GameState.StartProgress, game.State);
                Assert.False(runEnabled);
            }
            finally
            {
                // The stop file ends the script's loop. Writing it in finally keeps the process
                // from outliving a failed assertion.
                GameScript.Stop(alpha);
            }
            TestApp.WaitUntil(() => runEnabled);
            Assert.Equal(GameState.None, game.State);
            // The install gives Updating then None. The run gives StartBegin, StartProgress, then
            // None once the process exits.
            Assert.Equal(new[] { GameState.Updating, GameState.None, GameState.StartBegin, GameState.StartProgress, GameState.None }, states);
            Assert.True(game.RunTime > 0);

            game.ToggleFavoriteCommand.Execute(null);
            Assert.True(favorites.IsFavorite(alpha.UnicName));

            // No keeps the game installed. Only Yes deletes its content folder.
            app.Dialogs.Answer = ButtonResult.No;
            game.RemoveCommand.Execute(null);
            Assert.True(game.IsInstalled);
            app.Dialogs.Answer = ButtonResult.Yes;
            game.RemoveCommand.Execute(null);
            Assert.False(game.IsInstalled);
            Assert.False(Directory.Exists(Helper.GetGameContentFolder(alpha.UnicName)));
            // A balance of 100 raises only the low-balance dialog at run, not the payment one. The
            // two removal attempts each show the remove dialog.
            Assert.Equal(new[] { DialogServiceExtensions.LowBalanceDialog, DialogServiceExtensions.RemoveGameDialog, DialogServiceExtensions.RemoveGameDialog },
                app.Dialogs.Shown);
        }
    }
}
