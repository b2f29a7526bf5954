/*
 * Result of activating a game, filled in fluently. WithError and WithSuccess change this instance
 * and return it for chaining.
 */
namespace ApiSeldaBex.Entities.Responses
{
    public class ActivateGameResponse
    {
        public bool Success { get; set; }

        public GameInfo GameInfo { get; set; }

        public ActivateGameErrorTypes ErrorType { get; set; }

        public string ErrorMessage { get; set; }


        /// <summary>
        /// Sets the failure fields but leaves GameInfo as it was, so a reused instance may still
        /// carry an earlier game.
        /// </summary>
        public ActivateGameResponse WithError(ActivateGameErrorTypes errorType, string errorMessage)
        {
            Success = false;

            ErrorType = errorType;
            ErrorMessage = errorMessage;

            return this;
        }

        /// <summary>
        /// Does not reset ErrorType or ErrorMessage. On a fresh instance ErrorType stays None, the
        /// enum default, and ErrorMessage stays null.
        /// </summary>
        public ActivateGameResponse WithSuccess(GameInfo gameInfo)
        {
            Success = true;

            GameInfo = gameInfo;

            return this;
        }
    }

    public enum ActivateGameErrorTypes
    {
        None,
        MaxActivationsReached,
        NotFound,
        Unknown,
        InvalideKey
    }
}
