/*
 * Supplies an empty token on every request and does nothing when asked to refresh.
 */
namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
    public class NoopAuthenticationTokenProvider : IAuthenticationTokenProvider
    {
        public string GetCurrentToken()
        {
            return string.Empty;
        }
        public void Refresh()
        {
        }
    }
}
