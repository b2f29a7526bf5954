/*
 * Pairs a key string with its KeyActivationBase result. Both properties are getter-only and are
 * assigned once, in the constructor.
 */
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;

namespace ApiSeldaBex.Entities.Responses
{
    public class KeyActivationResponse
    {
        public string Key { get; }
        public KeyActivationBase Result { get; }
        public KeyActivationResponse(string key, KeyActivationBase result)
        {
            Key = key;
            Result = result;
        }
    }
}
