/*
 * Holds the search text and raises SearchStringChanged with a string argument.
 */
using System;

namespace LauncherCoreLibrary.Services
{
    public interface ISearchService
    {
        string SearchString { get; set; }
        event EventHandler<string> SearchStringChanged;
    }
}
