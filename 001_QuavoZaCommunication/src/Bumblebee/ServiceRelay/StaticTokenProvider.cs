/*
 * Returns the token given at construction on every request; it cannot obtain a new one, so Refresh
 * always throws.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
    public class StaticTokenProvider : IAuthenticationTokenProvider
    {
        private string _token;

        public StaticTokenProvider(string token)
        {
            _token = token;
        }

        public string GetCurrentToken()
        {
            return _token;
        }

        public void Refresh()
        {
            throw new Exception("This static token provider does not support refresh");
        }
    }
}
