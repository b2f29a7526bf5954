/*
 * Possible outcomes of a key activation. Success comes first, so it is the enum's default value 0.
 */
namespace ApiSeldaBex.Entities.KeyActivationResults.Enums
{
    public enum KeyActivationResultType
    {
        Success,
        KeyNotFound,
        KeyExpired,
        KeyBlocked,
        NetworkError,
        MaxActivationsReached,
        UnknownError,
        InvalideKey
    }
}
