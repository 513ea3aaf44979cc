/*
 * Reads client file lists and file contents from a remote file service through a secure relay. The
 * key and token providers passed to the constructor are reused for every call. Each call also uses
 * the link, endpoint, client id and 30-second timeout that getSendData hands to
 * RelayHelper.TryGetSendData. The methods differ only in the remote operation they invoke, and
 * those that take a system id forward it unchanged.
 */
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using System;
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class WideFileServiceClient : IWideFileService
    {
        private IBinaryLink _link;
        private Uri _uri;
        private Guid _clientId;
        private static readonly TimeSpan CALL_TIMEOUT = TimeSpan.FromSeconds(30);

        public WideFileServiceClient(IBinaryLink link, Uri uri, Guid clientId, IEncryptionKeyProvider keyProvider,
            IAuthenticationTokenProvider tokenProvider)
        {
            this._uri = uri;
            relay = new SecureServiceRelay<IWideFileService>(SECURE_SERVICE_ID);
            this._link = link;
            this._clientId = clientId;
            // Both providers are kept for the life of the instance and shared by all four calls.
            // Replacing credentials means building a new client.
            this._keyProvider = keyProvider;
            this._tokenProvider = tokenProvider;
        }

        private byte[] getSendData(byte[] buffer)
        {
            return RelayHelper.TryGetSendData(_link, _uri, CALL_TIMEOUT, _clientId, buffer, true);
        }

        private IEncryptionKeyProvider _keyProvider;
        private IAuthenticationTokenProvider _tokenProvider;
        SecureServiceRelay<IWideFileService> relay;
        public const int SECURE_SERVICE_ID = 843;

        /// <summary>
        /// Unlike the other three methods, this one returns its result wrapped in a TryResult.
        /// </summary>
        public TryResult<IEnumerable<ulong>> GetAllSupportedFileIds()
        {
            return relay.CallService(x => x.GetAllSupportedFileIds(), x => getSendData(x), _keyProvider, _tokenProvider);
        }

        public ClientFileDistribution GetClientFileDistribution(string systemId)
        {
            return relay.CallService(x => x.GetClientFileDistribution(systemId), x => getSendData(x), _keyProvider, _tokenProvider);
        }

        /// <summary>
        /// The uint start and length values are forwarded exactly as given. This client does no
        /// bounds check, so any limit on the requested range is enforced by the service, not here.
        /// </summary>
        public byte[] GetFileData(string systemId, ulong fileId, uint start, uint length)
        {
            return relay.CallService(x => x.GetFileData(systemId, fileId, start, length), x => getSendData(x), _keyProvider, _tokenProvider);
        }

        public IEnumerable<ClientFileInfo> GetAnnouncedFiles(string systemId)
        {
            return relay.CallService(x => x.GetAnnouncedFiles(systemId), x => getSendData(x), _keyProvider, _tokenProvider);
        }
    }
}
