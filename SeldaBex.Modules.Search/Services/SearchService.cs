/*
 * Holds the shared search text and raises SearchStringChanged with the new value on every
 * assignment, even when the value is unchanged.
 */
using LauncherCoreLibrary.Services;
using System;

namespace SeldaBex.Modules.Search.Services
{
    public class SearchService : ISearchService
    {
        private string? _searchString;
        public string? SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                SearchStringChanged?.Invoke(this, _searchString);
            }
        }
        public event EventHandler<string?>? SearchStringChanged;
    }
}
