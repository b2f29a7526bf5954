/*
 * Contract for tracking running game processes. It raises events when a process starts, when it
 * exits and when run time changes. It gives total and per-game run time and lists the running
 * games, and it can shut them all down.
 */
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace LauncherCoreLibrary.Services
{
    public interface IGameRuntimeService
    {
        event Action<GameV2, Process> GameProcessRunned;
        event Action<GameV2, Process> GameProcessExit;
        event EventHandler<GameRunTimeChangedEventArgs> RuntimeChanged;
        double TotalRunTime { get; }
        bool HasExecutedGame { get; }
        string[] RunnedGamesTitles { get; }
        string[] RunnedGamesUnicNames { get; }
        GameV2[] RunnedGames { get; }
        /// <summary>
        /// Takes both the game and its process, so run time is measured against that specific
        /// process.
        /// </summary>
        Task CalcRunTimeAsync(GameV2 game, Process proc);
        double GetGameRunTime(GameV2 game);
        void ShutdownRunnedGames();
    }
}
