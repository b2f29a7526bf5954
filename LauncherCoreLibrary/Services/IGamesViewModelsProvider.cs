/*
 * Provides the game view models as an ObservableCollection, which raises CollectionChanged when
 * items are added or removed.
 */
using LauncherCoreLibrary.ViewModels;
using System.Collections.ObjectModel;

namespace LauncherCoreLibrary.Services
{
    public interface IGamesViewModelsProvider
    {
        ObservableCollection<GameViewModel> Games { get; }
    }
}
