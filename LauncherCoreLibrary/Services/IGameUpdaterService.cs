/*
 * Contract for game updates: UpdateGame returns an UpdateProcedure kept in a concurrent queue, and
 * events report queue changes and the start of each update.
 */
using System;
using System.Collections.Concurrent;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;

namespace LauncherCoreLibrary.Services
{
    public interface IGameUpdaterService
    {
        ConcurrentQueue<UpdateProcedure> UpdatesQueue { get; }
        event EventHandler UpdatesQueueChanged;
        event EventHandler<UpdateProcedure> UpdateBegun;

        UpdateProcedure UpdateGame(GameV2 game);
    }
}
