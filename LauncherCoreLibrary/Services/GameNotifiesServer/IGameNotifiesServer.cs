/*
 * Contract for a service that can be started and stopped, raises events on game pings and invalid
 * requests, and takes the next pong to send, for one game or with no game.
 */
using System;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;

namespace LauncherCoreLibrary.Services.GameNotifiesServer
{
    public interface IGameNotifiesServer
    {
        event Action<GamePingEventArgs> GamePing;
        event Action<GameInvalideRequestEventArgs> GameSendInvalideRequest;
        void Start();

        void SetNextPong(GameV2 game, PongResponse pong);
        void SetNextPong(PongResponse pongResponse);
        void Stop();
    }
}
