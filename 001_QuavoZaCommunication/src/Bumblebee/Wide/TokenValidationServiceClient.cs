/*
 * Forwards token validation checks to a remote service through a secure relay. Each call passes
 * the key provider given at construction and a token provider built from an empty string, so no
 * caller-specific token is attached. Sending goes through RelayHelper.TryGetSendData with this
 * instance's link, endpoint, client id and a 30-second timeout.
 */
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class TokenValidationServiceClient : IWideTokenValidationService
    {
        private IBinaryLink _link;
        private Uri _uri;
        private Guid _clientId;
        private static readonly TimeSpan CALL_TIMEOUT = TimeSpan.FromSeconds(30);
        public TokenValidationServiceClient(IBinaryLink link, Uri uri, Guid clientId, IEncryptionKeyProvider keyProvider)
        {
            this._uri = uri;
            relay = new SecureServiceRelay<IWideTokenValidationService>(SECURE_SERVICE_ID);
            this._link = link;
            this._clientId = clientId;
            this._keyProvider = keyProvider;
        }

        private byte[] getSendData(byte[] buffer)
        {
            return RelayHelper.TryGetSendData(_link, _uri, CALL_TIMEOUT, _clientId, buffer, true);
        }

        private IEncryptionKeyProvider _keyProvider;
        SecureServiceRelay<IWideTokenValidationService> relay;
        public const int SECURE_SERVICE_ID = 11576;

        public bool IsAuthenticationValidToken(string token)
        {
            // A new StaticTokenProvider is created for each call, while the same key provider is
            // shared by every call on this instance.
            return relay.CallService(x => x.IsAuthenticationValidToken(token), x => getSendData(x), _keyProvider, new StaticTokenProvider(string.Empty));
        }

        public AccessTokenValidationResult ValidateAccessToken(AccessTokenData tokendata)
        {
            return relay.CallService(x => this.ValidateAccessToken(tokendata), x => getSendData(x), _keyProvider, new StaticTokenProvider(string.Empty));
        }
    }
}
