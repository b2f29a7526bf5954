/*
 * Contract for updating the launcher, with flags for whether updates were checked and found and an
 * event for each outcome.
 */
using System;
namespace LauncherCoreLibrary.Services.SelfUpdating
{
    public interface IUpdater
    {
        Boolean UpdatesChecked { get; }
        Boolean HasUpdate { get; }
        event EventHandler HasUpdates;
        event EventHandler NoUpdates;
        void TryUpdateLauncher();
    }
}
