using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// Job 6: one game of the games list, as GamesViewModel builds it.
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
            app.Resolve<IWalletService>().ChangeBalance(1000);
            var favorites = app.Resolve<IFavoritesService>();
            var game = new GameViewModel(store, alpha, app.Resolve<IGameUpdaterService>(), app.Resolve<IGameRunnerService>(),
                favorites, app.Dialogs, app.Resolve<IGameRuntimeService>(), app.Resolve<ITarifsService>());
            var states = new List<GameState>();
            game.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(GameViewModel.State))
                    lock (states) states.Add(game.State);
            };

            Assert.False(game.IsInstalled);
            game.UpdateCommand.Execute(null);
            TestApp.WaitUntil(() => game.State == GameState.None);
            Assert.True(game.IsInstalled);
            Assert.False(game.HasUpdate);
            Assert.True(File.Exists(Path.Combine(Helper.GetGameContentFolder(alpha.UnicName), "readme.txt")));
            store.SetVersion(alpha.UnicName, new Version(0, 9));
            Assert.True(game.HasUpdate);

            GameScript.Write(alpha);
            GameScript.WaitCooldown();
            try
            {
                game.RunCommand.Execute(null);
                Assert.Equal(GameState.StartProgress, game.State);
            }
            finally
            {
                GameScript.Stop(alpha);
            }
            TestApp.WaitUntil(() => game.State == GameState.None);
            Assert.Equal(new[] { GameState.Updating, GameState.None, GameState.StartBegin, GameState.StartProgress, GameState.None }, states);
            Assert.True(game.RunTime > 0);

            game.ToggleFavoriteCommand.Execute(null);
            Assert.True(favorites.IsFavorite(alpha.UnicName));

            app.Dialogs.Answer = ButtonResult.No;
            game.RemoveCommand.Execute(null);
            Assert.True(game.IsInstalled);
            app.Dialogs.Answer = ButtonResult.Yes;
            game.RemoveCommand.Execute(null);
            Assert.False(game.IsInstalled);
            Assert.False(Directory.Exists(Helper.GetGameContentFolder(alpha.UnicName)));
            Assert.Equal(new[] { DialogServiceExtensions.RemoveGameDialog, DialogServiceExtensions.RemoveGameDialog }, app.Dialogs.Shown);
        }
    }
}
