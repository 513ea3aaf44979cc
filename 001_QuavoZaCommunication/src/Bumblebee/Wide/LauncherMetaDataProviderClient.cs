/*
 * Implements the launcher metadata interface on the client by forwarding each call to a remote
 * service through an open relay tied to one fixed service id. The constructor stores the link,
 * endpoint and client id, which getSendData passes with a 31-second timeout to
 * RelayHelper.TryGetSendData. No key or token provider is involved.
 */
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class LauncherMetaDataProviderClient : ILauncherMetaDataProvider
    {

        private IBinaryLink _link;
        private Uri _uri;
        private Guid _clientId;
        public const int OPEN_SERVICE_ID = 379;

        private static readonly TimeSpan CALL_TIMEOUT = TimeSpan.FromSeconds(31);
        public LauncherMetaDataProviderClient(IBinaryLink link, Uri uri, Guid clientId)
        {
            this._uri = uri;
            // Because the relay is built with OPEN_SERVICE_ID, every call from this instance goes
            // to that one service id.
            remoteService = new OpenServiceRelay<ILauncherMetaDataProvider>(OPEN_SERVICE_ID);
            this._link = link;
            this._clientId = clientId;
        }

        private byte[] getSendData(byte[] buffer)
        {
            return RelayHelper.TryGetSendData(_link, _uri, CALL_TIMEOUT, _clientId, buffer, true);
        }

        OpenServiceRelay<ILauncherMetaDataProvider> remoteService;
        public TryResult<LauncherMetaData> GetInitialLauncherData(LanguageEnum language, int cultureId, string computerName, string windowsUser, string windowsDomain)
        {
            return remoteService.CallService(x => x.GetInitialLauncherData(language, cultureId, computerName, windowsUser, windowsDomain), x => getSendData(x));
        }
    }
}
