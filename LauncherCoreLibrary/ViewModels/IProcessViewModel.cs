/*
 * Contract for a runnable view model with a settable in-progress flag and a Completed event that
 * carries a boolean.
 */
using System;

namespace LauncherCoreLibrary.ViewModels
{
    public interface IProcessViewModel
    {
        void Run();
        bool InProgress { get; set; }
        event EventHandler<bool> Completed;
    }
}
