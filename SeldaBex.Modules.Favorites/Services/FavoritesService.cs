/*
 * Keeps the favourite game names as a set in memory and saves them through ISaverLoader as one
 * semicolon-joined value. The set is read once at construction and written back whole after each
 * real change, then FavoriteChanged is raised. The strip-visibility flag is kept only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LauncherCoreLibrary.Services;

namespace SeldaBex.Modules.Favorites.Services
{
    /// <summary>
    /// The favourite games, by unique name, kept through ISaverLoader; and whether the favourites
    /// strip is shown.
    /// </summary>
    public class FavoritesService : IFavoritesService
    {
        private const string FavoritesKey = "favorites";
        private readonly ISaverLoader _saverLoader;
        private readonly HashSet<string> _favorites;

        public event EventHandler<string> FavoriteChanged;
        public event EventHandler<bool> FavoritesStripVisibleChanged;

        /// <summary>
        /// Each read builds a new list, so callers can enumerate it while the set changes; the
        /// order is whatever the HashSet gives.
        /// </summary>
        public IReadOnlyCollection<string> FavoriteUnicNames => _favorites.ToList();
        public bool IsFavoritesStripVisible { get; private set; }

        public FavoritesService(ISaverLoader saverLoader)
        {
            _saverLoader = saverLoader;
            var saved = saverLoader.GetKeyValue(FavoritesKey) ?? "";
            // A missing value gives an empty set, and "a;;b" gives {a, b}, because empty pieces
            // are dropped and duplicates merge.
            _favorites = new HashSet<string>(saved.Split(';', StringSplitOptions.RemoveEmptyEntries));
        }

        public bool IsFavorite(string unicName) => _favorites.Contains(unicName);

        public void SetFavorite(string unicName, bool isFavorite)
        {
            // Add and Remove return false when nothing changes, such as adding a name already
            // present or removing an absent one, so then nothing is saved and no event is raised.
            if (!(isFavorite ? _favorites.Add(unicName) : _favorites.Remove(unicName)))
                return;
            _saverLoader.SetKeyValue(FavoritesKey, string.Join(";", _favorites));
            FavoriteChanged?.Invoke(this, unicName);
        }

        public void SetFavoritesStripVisible(bool isVisible)
        {
            // The event is raised even when the value is unchanged, and the flag is never saved,
            // so it starts false on each run.
            IsFavoritesStripVisible = isVisible;
            FavoritesStripVisibleChanged?.Invoke(this, isVisible);
        }
    }
}
