/*
 * Authentication result whose two constructors fix how the fields pair up. The parameterless one
 * means success with ErrorType None; the other means failure with the given error type.
 */
namespace ApiSeldaBex.Entities.Responses
{
    public class AuthResponse
    {
        public bool Success { get; set; }
        public AuthErrorType ErrorType { get; set; }

        public AuthResponse()
        {
            Success = true;
            ErrorType = AuthErrorType.None;
        }

        public AuthResponse(AuthErrorType authErrorType)
        {
            Success = false;
            ErrorType = authErrorType;
        }
    }

    public enum AuthErrorType
    {
        None,
        UnknownPhone,
        DeviceAlreadyRegistered,
        InvalideCode,
        UnknownUser,
        /// <summary>
        /// The explicit value 6 leaves 5 unused; the members above run from None = 0 to UnknownUser
        /// = 4.
        /// </summary>
        DeviceBlocked = 6,
        /// <summary>
        /// Client-side only: the server could not be reached, so no answer came.
        /// </summary>
        ServerUnavailableError = 7
    }
}
