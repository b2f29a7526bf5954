/*
 * Checks that favourites persist between runs and that the games filter combines search, genre and
 * favourites. Persistence is shown by giving a second app the first app's saver before it resolves
 * its favourites service. The filter test runs three in-memory games through IsAccepted as the
 * search string, the genre filter and the favourites change, and counts the Changed events this
 * raises.
 */
using System.Collections.Generic;
using System.Linq;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Services;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Favourites, and the search string and the genre filter of the games list.
    /// </summary>
    public class FavoritesAndFilterTests
    {
        [Fact]
        public void FavouritesAreKeptForTheNextStart()
        {
            using var first = new TestApp();
            var favorites = first.Resolve<IFavoritesService>();
            var changed = new List<string>();
            favorites.FavoriteChanged += (s, unicName) => changed.Add(unicName);
            favorites.SetFavorite("alpha_quest", true);
            favorites.SetFavorite("beta_racing", true);
            favorites.SetFavorite("beta_racing", false);
            // Each SetFavorite call raises the event once, un-setting included, in call order.
            Assert.Equal(new[] { "alpha_quest", "beta_racing", "beta_racing" }, changed);

            using var next = new TestApp();
            // Registered before the Resolve below, so the new favourites service is built on the
            // first app's saved values.
            next.Container.RegisterInstance<ISaverLoader>(first.Saver);
            var restored = next.Resolve<IFavoritesService>();
            Assert.True(restored.IsFavorite("alpha_quest"));
            // beta_racing was last set to false, so it is not restored.
            Assert.False(restored.IsFavorite("beta_racing"));
        }

        [Fact]
        public void FilterMatchesTitlesGenresAndFavourites()
        {
            using var app = new TestApp();
            var filter = app.Resolve<IGamesFilter>();
            var search = app.Resolve<ISearchService>();
            var favorites = app.Resolve<IFavoritesService>();
            var games = new[]
            {
                new GameV2 { UnicName = "alpha_quest", Title = "Alpha Quest", Genre = "Action; RPG" },
                new GameV2 { UnicName = "beta_racing", Title = "Beta Racing", Genre = "Racing; Sports" },
                new GameV2 { UnicName = "gamma_puzzle", Title = "Gamma Puzzle", Genre = "" },
            };
            // A local function, so each call reads the filter's current state.
            string[] Accepted() => games.Where(filter.IsAccepted).Select(g => g.UnicName).ToArray();
            var changes = 0;
            filter.Changed += (s, e) => changes++;

            // "QUEST" matches "Alpha Quest", so the title search ignores case.
            search.SearchString = "QUEST";
            Assert.Equal(new[] { "alpha_quest" }, Accepted());
            search.SearchString = "";
            // " RPG" trimmed and in any case; the game without a genre fails.
            filter.SetFilter("rpg");
            Assert.Equal(new[] { "alpha_quest" }, Accepted());

            // "Favorite" selects favourites rather than a genre; none is set yet, so nothing
            // passes.
            filter.SetFilter("Favorite");
            Assert.Empty(Accepted());
            // gamma_puzzle passes though its genre is empty, since only favourites count here.
            favorites.SetFavorite("gamma_puzzle", true);
            Assert.Equal(new[] { "gamma_puzzle" }, Accepted());

            // With no argument the filter is cleared and all three games pass.
            filter.SetFilter();
            Assert.Equal(3, Accepted().Length);
            // Six changes came before this: two search strings, three SetFilter calls and one
            // favourite.
            Assert.Equal(6, changes);
        }
    }
}
