/*
 * Contract for starting a game; the boolean result tells whether the run succeeded.
 */
using ApiSeldaBex.Entities.Configs;

namespace LauncherCoreLibrary.Services
{
    public interface IGameRunnerService
    {
        bool TryRunGame(GameV2 game);
    }
}
