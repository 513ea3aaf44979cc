/*
 * Implements IWideUserService on the client by forwarding every call through a SecureServiceRelay
 * bound to service id 647. Each public method passes the relay a lambda naming the matching
 * interface method, the send function and the injected key and token providers. The relay turns
 * these into a request and returns the decoded reply as the method's result. getSendData sends the
 * request buffer over the binary link to the configured URI under this client's id, with a fixed
 * timeout. All fields are set in the constructor and never changed, so one instance reuses the
 * same link, address and providers for every call.
 */
using System;
using System.Collections.Generic;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Network;


namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class WideUserServiceClient : IWideUserService
    {
        public const int SECURE_SERVICE_ID = 647;
        private IBinaryLink _link;
        private Uri _uri;
        private Guid _clientId;
        private IEncryptionKeyProvider _keyProvider;
        private IAuthenticationTokenProvider _tokenProvider;
        /// <summary>
        /// Static, so every client instance passes the same 31-second value to TryGetSendData on
        /// each call.
        /// </summary>
        private static TimeSpan CALL_TIMEOUT = TimeSpan.FromSeconds(31);

        private SecureServiceRelay<IWideUserService> relay;

        public WideUserServiceClient(IBinaryLink link, Uri uri, Guid clientId, IEncryptionKeyProvider keyProvider, IAuthenticationTokenProvider tokenProvider)
        {
            this._uri = uri;
            this._clientId = clientId;
            this._link = link;
            // The relay is given only the service id; keys and tokens are passed on each call, so
            // a provider may return different values from one call to the next.
            this.relay = new SecureServiceRelay<IWideUserService>(SECURE_SERVICE_ID);
            this._keyProvider = keyProvider;
            this._tokenProvider = tokenProvider;
        }

        /// <summary>
        /// Every forwarder below hands this method to the relay as its transport, so changing the
        /// link, URI, client id or timeout here affects all calls.
        /// </summary>
        private byte[] getSendData(byte[] buffer)
        {
            return RelayHelper.TryGetSendData(_link, _uri, CALL_TIMEOUT, _clientId, buffer, true);
        }

        public IEnumerable<QuavoZa.Communication.Bumblebee.Wide.UserAccess> GetAllUserAccess(bool includeAllForSuperDuperUsers)
        {
            // Every forwarder follows this pattern, so a new interface method needs a matching
            // forwarder that passes the same three trailing arguments.
            return relay.CallService(x => x.GetAllUserAccess(includeAllForSuperDuperUsers), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<QuavoZa.Communication.Bumblebee.Wide.UserAccess> GetUserToSystemAccess(string systemId)
        {
            return relay.CallService(x => x.GetUserToSystemAccess(systemId), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<WideResponseMessage> AcceptTermsOfService(string documentId, LanguageEnum msgLanguage)
        {
            return relay.CallService(x => x.AcceptTermsOfService(documentId, msgLanguage), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<QuavoZa.Communication.Bumblebee.Wide.UserInfo> GetUserInformation(LanguageEnum msgLanguage)
        {
            return relay.CallService(x => x.GetUserInformation(msgLanguage), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<QuavoZa.Communication.Bumblebee.Wide.WideResponseMessage> SetPassword(string userToChange, string newPassword, LanguageEnum msgLanguage)
        {
            return relay.CallService(x => x.SetPassword(userToChange, newPassword, msgLanguage), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<QuavoZa.Communication.Bumblebee.Wide.WideResponseMessage> SetLanguage(string userToChange, LanguageEnum languageToSet, LanguageEnum msgLanguage)
        {
            return relay.CallService(x => x.SetLanguage(userToChange, languageToSet, msgLanguage), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<IEnumerable<SystemPermission>> GetUsersSystemPermissions(string systemId, LanguageEnum msgLanguage)
        {
            return relay.CallService(x => x.GetUsersSystemPermissions(systemId, msgLanguage), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<IEnumerable<SystemUser>> GetUsersSystemImpersonations(string systemId, LanguageEnum msgLanguage)
        {
            return relay.CallService(x => x.GetUsersSystemImpersonations(systemId, msgLanguage), getSendData, _keyProvider, _tokenProvider);
        }

        public TryResult<IEnumerable<LimitedUser>> GetLimitedUsers(LanguageEnum msgLanguage)
        {
            return relay.CallService(x => x.GetLimitedUsers(msgLanguage), getSendData, _keyProvider, _tokenProvider);
        }
    }
}
