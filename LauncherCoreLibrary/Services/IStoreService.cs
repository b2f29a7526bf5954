/*
 * Contract for a game store. It holds a read-only list of games and per-game versions, which are
 * read by game and written by unique name. It can update the store or remove a game, and it raises
 * events when an update begins and when the store is updated.
 */
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;
using System;
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    public interface IStoreService
    {
        IReadOnlyList<GameV2> Games { get; }
        event EventHandler Updated;
        event EventHandler<UpdateProgressEventArs> UpdateBegun;
        Version GetVersion(GameV2 game);
        void SetVersion(string unicName, Version version);
        void Update();
        void Remove(GameV2 game);
    }
}
