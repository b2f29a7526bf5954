/*
 * Outcome of a key activation: the key, an amount and a title, a KeyActivationResultType and an
 * error message. ResultType carries the status.
 */
using ApiSeldaBex.Entities.KeyActivationResults.Enums;

namespace ApiSeldaBex.Entities.KeyActivationResults.Abstractions
{
    public class KeyActivationBase
    {
        public int Amount { get; set; }
        public string Title { get; set; }
        public string Key { get; set; }

        public string ErrorMessage { get; set; }

        public KeyActivationResultType ResultType { get; set; }
    }
}
