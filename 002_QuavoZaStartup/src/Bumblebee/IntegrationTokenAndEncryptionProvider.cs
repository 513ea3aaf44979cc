using System;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee
{
    /// <summary>
    /// Token and key for a silent start: Refresh logs on again with the same credentials and
    /// takes the new token and key.
    /// </summary>
    public class IntegrationTokenAndEncryptionProvider : IAuthenticationTokenProvider, IEncryptionKeyProvider
    {
        private WideAuthenticationServiceClient _authentication;
        private AuthenticationResult _authenticationResult;
        private string _username;
        private string _password;
        private object lockResult = new object();

        public IntegrationTokenAndEncryptionProvider(WideAuthenticationServiceClient authentication, AuthenticationResult authenticationResult, string username, string password)
        {
            _authentication = authentication;
            _authenticationResult = authenticationResult;
            _username = username;
            _password = password;
        }

        public string GetCurrentToken()
        {
            lock (lockResult)
            {
                return _authenticationResult.AuthenticationToken;
            }
        }

        public void GetCurrent(out string keyId, out Guid key)
        {
            lock (lockResult)
            {
                _authenticationResult.GetCurrent(out keyId, out key);
            }
        }

        /// <summary>
        /// A failed logon keeps the old result, so the next call fails on the server again.
        /// </summary>
        public void Refresh()
        {
            var result = _authentication.Logon(_username, _password);
            if (result.Success)
            {
                lock (lockResult)
                {
                    _authenticationResult = result.Result;
                }
            }
        }
    }
}
