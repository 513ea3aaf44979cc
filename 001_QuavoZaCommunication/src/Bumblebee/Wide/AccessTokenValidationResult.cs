/*
 * Outcome of an access token check: a success flag and an explanatory message.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class AccessTokenValidationResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
