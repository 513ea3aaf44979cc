/*
 * Signs a user on by calling a remote authentication service through a secure relay. The call's
 * encryption key is built from the username and a Guid hash of the password. Link failures that
 * report an encryption or authentication error become a fail result, and any other exception
 * propagates.
 */
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class WideAuthenticationServiceClient : IWideAuthenticationService
    {
        private IBinaryLink _link;
        private Uri _uri;
        private Guid _clientId;
        private static TimeSpan CALL_TIMEOUT = TimeSpan.FromSeconds(31);
        public WideAuthenticationServiceClient(IBinaryLink link, Uri uri, Guid clientId)
        {
            this._uri = uri;
            this._clientId = clientId;
            this._link = link;
            relay = new SecureServiceRelay<IWideAuthenticationService>(SECURE_SERVICE_ID);
        }

        private byte[] getSendData(byte[] buffer)
        {
            return RelayHelper.TryGetSendData(_link, _uri, CALL_TIMEOUT, _clientId, buffer, true);
        }

        SecureServiceRelay<IWideAuthenticationService> relay;
        public const int SECURE_SERVICE_ID = 36479;

        public TryResult<AuthenticationResult> Logon(string username, string password)
        {
            // An empty or whitespace username, or an empty password, returns the fail result
            // without any network call. A password made only of spaces is still sent, because this
            // check tests the password only for emptiness.
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
            {
                return TryResult<AuthenticationResult>.FailResult;
            }
            // The hash is needed before the call because the StaticEncryptionKeyProvider below is
            // built from it together with the username.
            Guid passwordHash = Encryption.GetPasswordHash(password); 
            try
            {
                return relay.CallService(x => x.Logon(username, password),
                    x => getSendData(x), new StaticEncryptionKeyProvider(username, passwordHash), new NoopAuthenticationTokenProvider());
            }
            catch (BinaryLinkFailException Ex)
            {
                // Both response types give the same FailResult as empty input, so callers cannot
                // tell them apart. Any other response type is rethrown with its stack trace kept.
                if ((Ex.BinaryLinkResponse.ResponseType == BinaryLinkResponseType.EncryptionError) ||
                    (Ex.BinaryLinkResponse.ResponseType == BinaryLinkResponseType.AuthenticationFail))
                {
                    return TryResult<AuthenticationResult>.FailResult;
                }
                else
                {
                    throw;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
