/*
 * Contract for activating a game key string, returning a KeyActivationBase result.
 */
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;

namespace LauncherCoreLibrary.Services
{
    public interface IGamesKeyActivationService
    {
        KeyActivationBase ActivateKey(string key);
    }
}
