/*
 * Contract for filtering games: SetFilter takes a filter that defaults to null, IsAccepted tests
 * one game, and Changed reports updates.
 */
using ApiSeldaBex.Entities.Configs;
using System;
using System.Collections.Generic;

namespace LauncherCoreLibrary.Services
{
    public interface IGamesFilter
    {
        event EventHandler Changed;
        List<string> AcceptedGenres { get; }
        void SetFilter(string filter = null);
        bool IsAccepted(GameV2 game);
    }
}
