using System;
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    /// <summary>
    /// The user's favourite games, by unique name, and the visibility of the favourites strip.
    /// </summary>
    public interface IFavoritesService
    {
        event EventHandler<string> FavoriteChanged;
        event EventHandler<bool> FavoritesStripVisibleChanged;
        IReadOnlyCollection<string> FavoriteUnicNames { get; }
        bool IsFavoritesStripVisible { get; }
        bool IsFavorite(string unicName);
        void SetFavorite(string unicName, bool isFavorite);
        void SetFavoritesStripVisible(bool isVisible);
    }
}
