/*
 * Runs game updates one at a time in arrival order. Each request becomes an UpdateProcedure in a
 * shared queue, and only the procedure at the head is running. When it completes, fails or is
 * canceled, its handler logs the outcome, drops the head entry and starts the next queued
 * procedure. A completed update also stores the game's version, and listeners hear of each queue
 * change and newly queued procedure.
 */
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace SeldaBex.Modules.GameUpdating.Services
{
    public class GameUpdaterService : IGameUpdaterService
    {
        private readonly IRemoteContentService _api;
        private readonly IStoreService _store;

        public ConcurrentQueue<UpdateProcedure> UpdatesQueue { get; } = new ConcurrentQueue<UpdateProcedure>();
        public event EventHandler UpdatesQueueChanged;
        public event EventHandler<UpdateProcedure> UpdateBegun;

        public GameUpdaterService(IRemoteContentService api, IStoreService store)
        {
            _api = api;
            _store = store;
        }

        public UpdateProcedure UpdateGame(GameV2 game)
        {
            Log.Debug($"Updater: Begin game ({game.UnicName}) updating...");
            // A game already in the queue, whether running or waiting, is refused with null, so
            // the same game is never queued twice.
            if (UpdatesQueue.Any(x => x.Game == game))
            {
                Log.Debug($"Updater: Already updating. Abort.");
                return null;
            }

            var updater = new UpdateProcedure(_api, game);
            updater.Completed += UpdateProcedure_Completed;
            updater.Failed += UpdateProcedure_Failed;
            updater.Canceled += UpdateProcedure_Canceled;
            UpdatesQueue.Enqueue(updater);
            UpdatesQueueChanged?.Invoke(this, EventArgs.Empty);
            UpdateBegun?.Invoke(this, updater);
            // A count of one means the queue was empty before this request, so nothing is running
            // and this procedure starts now; otherwise it waits for StartNext.
            if (UpdatesQueue.Count == 1)
            {
                updater.StartAsync();
            }
            return updater;
        }

        private void UpdateProcedure_Canceled(object sender, EventArgs e)
        {
            var procedure = (UpdateProcedure)sender;
            Log.Debug($"Updater: Game ({procedure.Game.UnicName}) update canceled!");            
            StartNext(procedure, e, UpdateType.Canceled);
        }

        private void UpdateProcedure_Failed(object sender, Exception e)
        {
            var procedure = (UpdateProcedure)sender;
            Log.Error(e, $"Updater: Game ({procedure.Game.UnicName}) update failed!");            
            StartNext(procedure, e, UpdateType.Failed);
        }

        private void UpdateProcedure_Completed(object sender, EventArgs e)
        {
            var procedure = (UpdateProcedure)sender;
            try
            {
                // Version.Parse throws on a malformed version string; the catch only logs it, so
                // the queue still advances below.
                _store.SetVersion(procedure.Game.UnicName, Version.Parse(procedure.Game.Version));
                Log.Debug($"Updater: Game ({procedure.Game.UnicName}) updated");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Updater: Failed to set version after update.");
            }
            StartNext(procedure, e, UpdateType.Completed);
        }

        private void StartNext(UpdateProcedure current, object args, UpdateType type)
        {
            // Only the head is ever started, so the head is the procedure that just finished;
            // removing it lets TryPeek find the next one.
            UpdatesQueue.TryDequeue(out _);

            current.Completed -= UpdateProcedure_Completed;
            current.Failed -= UpdateProcedure_Failed;
            current.Canceled -= UpdateProcedure_Canceled;
            UpdatesQueueChanged?.Invoke(this, EventArgs.Empty);
            if (UpdatesQueue.TryPeek(out UpdateProcedure next))
            {
                next.StartAsync();
            }
        }

        private enum UpdateType
        {
            Completed,
            Failed,
            Canceled
        }
    }
}
