/*
 * Decides which games pass the current view filter and raises Changed whenever the result may
 * differ. A game must be a favorite in favorites mode, then contain the search text from the
 * search service in its title, then share a genre with the accepted list. SetFilter switches
 * modes, and the two service events keep the search text and favorite status current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Services;

namespace SeldaBex.Modules.GameFiltering.Services
{
    public class GamesFilter : IGamesFilter
    {
        public List<string> AcceptedGenres { get; } = new();
        private string filter;
        private string searchString;
        private bool _onlyFavorite;
        private readonly ISearchService _searchService;
        private readonly IFavoritesService _favoritesService;

        public event EventHandler Changed;

        public GamesFilter(ISearchService searchService, IFavoritesService favoritesService)
        {
            _searchService = searchService;
            _favoritesService = favoritesService;
            _searchService.SearchStringChanged += OnSearchStringChanged;
            _favoritesService.FavoriteChanged += OnFavoriteChanged;
        }

        private void OnFavoriteChanged(object? sender, string e)
        {
            // Favorite status only affects the result in favorites mode, so other modes skip the
            // refresh.
            if (_onlyFavorite)
            {
                Changed?.Invoke(this, new EventArgs());
            }
        }

        private void OnSearchStringChanged(object sender, string e)
        {
            searchString = e;
            Changed?.Invoke(this, new EventArgs());
        }

        public bool IsAccepted(GameV2 game)
        {
            if (_onlyFavorite)
            {
                if (!_favoritesService.IsFavorite(game.UnicName))
                {
                    return false;
                }
            }

            // Null or empty search text matches every title; otherwise a case-insensitive
            // substring test applies, e.g. "gal" matches "Galaxy Run".
            if (searchString is { Length: > 0 } 
                && !game.Title.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // No accepted genres means no genre restriction, which is the state after
            // SetFilter(null) or in favorites mode.
            if (AcceptedGenres.Count == 0)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(game.Genre))
            {
                return false;
            }

            // Genre holds semicolon-separated names, each trimmed before a case-insensitive match,
            // e.g. "Action; RPG" passes the filter "rpg".
            var gameGenres = game.Genre.Split(';', StringSplitOptions.RemoveEmptyEntries);
            foreach (string genre in AcceptedGenres)
            {
                if (gameGenres.Any(g => g.Trim().Equals(genre, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }

            return false;
        }

        public void SetFilter(string filter = null)
        {
            AcceptedGenres.Clear();
            // Only the exact string "Favorite" selects favorites mode, and it adds no genre, so
            // genre filtering is off.
            _onlyFavorite = filter == "Favorite";
            if (_onlyFavorite)
            {
                Changed?.Invoke(this, null);
                return;
            }
            
            // Null clears all filtering; any other value becomes the single accepted genre.
            if (filter != null)
            {
                AcceptedGenres.Add(filter);
            }
            Changed?.Invoke(this, null);
        }
    }
}
