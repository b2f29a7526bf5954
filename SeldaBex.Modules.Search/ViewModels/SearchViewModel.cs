/*
 * Builds clickable genre tags, with game counts, from the store games whose titles match the
 * shared search text, and keeps each tag's selection in step with the games filter. A search
 * change or a store update rebuilds the whole tag list. A filter change only recomputes IsSelected
 * on the existing tags. Clicking a tag sets or clears the filter and then asks the parent view
 * model to refresh every tag's selection.
 */
using LauncherCoreLibrary.Services;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SeldaBex.Modules.Search.ViewModels
{
    public class SearchViewModel : BindableBase
    {
        private ISearchService _searchService;
        private readonly IStoreService _storeService;
        private readonly IGamesFilter _gamesFilter;

        /// <summary>
        /// The setter does not raise PropertyChanged itself. The notification comes back through
        /// the service's SearchStringChanged event, so changes made elsewhere also reach this
        /// binding.
        /// </summary>
        public string SearchString
        {
            get { return _searchService.SearchString; }
            set { _searchService.SearchString = value; }
        }

        private ObservableCollection<GenreTagViewModel> _genreTags = new();
        public ObservableCollection<GenreTagViewModel> GenreTags
        {
            get { return _genreTags; }
            set { SetProperty(ref _genreTags, value); }
        }

        public SearchViewModel(ISearchService searchService, IStoreService storeService, IGamesFilter gamesFilter)
        {
            _searchService = searchService;
            _storeService = storeService;
            _gamesFilter = gamesFilter;
            _searchService.SearchStringChanged += OnSearchStringChanged;
            // Counts depend on the game list, so a store update rebuilds the tags.
            _storeService.Updated += (s, e) =>
            {
                UpdateGenreTags();
            };
            _gamesFilter.Changed += (s, e) => RefreshTags();

            // Builds the tags once at construction, so the panel shows genres before any event
            // fires.
            UpdateGenreTags();

        }

        private void OnSearchStringChanged(object? sender, string e)
        {
            RaisePropertyChanged(nameof(SearchString));
            UpdateGenreTags();
        }

        private void UpdateGenreTags()
        {
            // Search text that is null, empty or whitespace applies no title filter. Otherwise the
            // title must contain the text, ignoring case.
            var allGames = _storeService.Games.AsEnumerable();
            if (!string.IsNullOrWhiteSpace(SearchString))
            {
                allGames = allGames.Where(g => g.Title.Contains(SearchString, StringComparison.OrdinalIgnoreCase));
            }

            var genreCounts = new Dictionary<string, int>();
            foreach (var game in allGames)
            {
                if (!string.IsNullOrWhiteSpace(game.Genre))
                {
                    // Genre is a semicolon-separated list. For example, "Action; RPG" and "RPG"
                    // give counts of RPG 2 and Action 1.
                    var genres = game.Genre.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(g => g.Trim());
                    foreach (var genre in genres)
                    {
                        if (genreCounts.ContainsKey(genre))
                        {
                            genreCounts[genre]++;
                        }
                        else
                        {
                            genreCounts[genre] = 1;
                        }
                    }
                }
            }

            // Tags are ordered by descending count. Each new tag reads its selected state from the
            // filter in its constructor.
            var tags = genreCounts.OrderByDescending(kvp => kvp.Value)
                                  .Select(kvp => new GenreTagViewModel(kvp.Key, kvp.Value, _gamesFilter, this))
                                  .ToList();

            // The existing collection is cleared and refilled rather than replaced, so bindings to
            // GenreTags keep the same instance.
            GenreTags.Clear();
            foreach (var tag in tags)
            {
                GenreTags.Add(tag);
            }
        }

        public void RefreshTags()
        {
            foreach (var tag in GenreTags)
            {
                tag.UpdateSelection();
            }
        }
    }

    public class GenreTagViewModel : BindableBase
    {
        private static readonly Random _random = new Random();
        private readonly IGamesFilter _gamesFilter;
        private readonly SearchViewModel _parent;
        private bool _isSelected = false;

        public string Name { get; }
        public int Count { get; }
        public System.Windows.Media.Brush Color { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public Prism.Commands.DelegateCommand FilterCommand { get; }

        public GenreTagViewModel(string name, int count, IGamesFilter gamesFilter, SearchViewModel parent)
        {
            Name = name;
            Count = count;
            _gamesFilter = gamesFilter;
            _parent = parent;
            Color = GetColorFromName(name);
            FilterCommand = new Prism.Commands.DelegateCommand(ToggleFilter);

            UpdateSelection();
        }

        /// <summary>
        /// Clicking a selected tag clears the filter. Clicking any other tag sets the filter to
        /// this genre. Every tag is then refreshed so the other tags drop or gain their highlight.
        /// </summary>
        private void ToggleFilter()
        {
            if (IsSelected)
            {
                _gamesFilter.SetFilter(null);
            }
            else
            {
                _gamesFilter.SetFilter(Name);
            }
            _parent.RefreshTags();
        }

        public void UpdateSelection()
        {
            // A tag is selected exactly when the filter's accepted genres contain its name.
            IsSelected = _gamesFilter.AcceptedGenres.Contains(Name);
        }

        private static readonly string[] PleasantColors = new[]
        {
            "#FF5722", "#4CAF50", "#2196F3", "#9C27B0", "#FF9800", "#00BCD4", "#E91E63", "#607D8B", "#3F51B5", "#8BC34A", "#FFC107", "#795548", "#009688", "#673AB7", "#F44336"
        };

        private System.Windows.Media.Brush GetColorFromName(string name)
        {
            // The name's hash picks one of the 15 palette entries. String hash codes on .NET Core
            // are randomized per process, so a genre keeps its color within one run but may get a
            // different one in the next run.
            int index = Math.Abs(name.GetHashCode()) % PleasantColors.Length;

            // Convert HEX to Color
            var color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(PleasantColors[index]);

            return new System.Windows.Media.SolidColorBrush(color);
        }
    }
}
