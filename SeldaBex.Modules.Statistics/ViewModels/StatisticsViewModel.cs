/*
 * Offers a command, created on first access, that raises BackToGamesRequested so subscribers can
 * respond when the statistics view asks to go back.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace SeldaBex.Modules.Statistics.ViewModels
{
    /// <summary>
    /// Statistics view model offering navigation back to the games
    /// </summary>
    public class StatisticsViewModel : BindableBase
    {
        public event EventHandler? BackToGamesRequested;

        private DelegateCommand? _backToGamesCommand;

        public ICommand BackToGamesCommand => _backToGamesCommand ??= new DelegateCommand(OnBackToGames);

        private void OnBackToGames()
        {
            // With no subscribers the event is null, so invoking does nothing.
            BackToGamesRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
