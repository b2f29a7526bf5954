/*
 * Contract for downloading remote files, either with a boolean success result or without one, and
 * for downloading a game with a progress callback, a cancellation token and an attempts count that
 * defaults to 0.
 */
using ApiSeldaBex.Entities.Configs;
using Downloader;
using System;
using System.Threading;

namespace LauncherCoreLibrary.Services
{
    public interface IRemoteContentService
    {
        bool TryDownloadFile(string uri, string filePath);
        void DownloadFile(string uri, string filePath);
        void DownloadGame(GameV2 game, string filePath, Action<DownloadProgressChangedEventArgs> progressChangedCallback, CancellationToken token, int attempts = 0);
    }
}
