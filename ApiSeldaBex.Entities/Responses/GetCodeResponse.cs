/*
 * Result of a code request, built through two factories. Success sets IsSuccess with a null Error;
 * WithError clears IsSuccess and stores the message.
 */
namespace ApiSeldaBex.Entities.Responses
{
    public class GetCodeResponse
    {
        public string Error { get; set; }
        public bool IsSuccess { get; set; }

        public static GetCodeResponse Success()
        {
            return new GetCodeResponse()
            {
                Error = null,
                IsSuccess = true
            };
        }

        public static GetCodeResponse WithError(string error)
        {
            return new GetCodeResponse()
            {
                Error = error,
                IsSuccess = false
            };
        }
    }
}
