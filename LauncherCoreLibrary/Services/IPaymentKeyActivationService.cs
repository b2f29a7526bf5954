/*
 * Contract for activating a payment key string, returning a KeyActivationBase result.
 */
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;

namespace LauncherCoreLibrary.Services
{
    public interface IPaymentKeyActivationService
    {
        KeyActivationBase ActivateKey(string key);
    }
}
