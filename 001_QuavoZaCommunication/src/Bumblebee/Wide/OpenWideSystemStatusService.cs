/*
 * Asks a remote service for a system's open status through an open relay and returns either the
 * relay's result or a default status object. Exceptions from the call are swallowed, and the
 * caller gets an object whose status is UnknownStatus. SystemOpenStatusInfo is the result type.
 * Its constructor fills defaults, so an instance built without server data still has an empty
 * message list, a zero timestamp and an unknown status.
 */
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using System;
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class OpenWideSystemStatusServiceClient : IOpenWideSystemStatusService
    {
        private IBinaryLink _link;
        private Uri _uri;
        private Guid _clientId;
        private static readonly TimeSpan CALL_TIMEOUT = TimeSpan.FromSeconds(31);
        public OpenWideSystemStatusServiceClient(IBinaryLink link, Uri uri, Guid clientId)
        {
            this._uri = uri;
            remoteService = new OpenServiceRelay<IOpenWideSystemStatusService>(OPEN_SERVICE_ID);
            this._link = link;
            this._clientId = clientId;
        }

        private byte[] getSendData(byte[] buffer)
        {
            return RelayHelper.TryGetSendData(_link, _uri, CALL_TIMEOUT, _clientId, buffer, true);
        }

        OpenServiceRelay<IOpenWideSystemStatusService> remoteService;
        public const int OPEN_SERVICE_ID = 67144;

        public SystemOpenStatusInfo GetSystemStatus(string systemKey, LanguageEnum language)
        {
            try
            {
                return remoteService.CallService(x => x.GetSystemStatus(systemKey, language), x => getSendData(x));
            }
            catch
            {
            }
            return new SystemOpenStatusInfo() { SystemStatus = SystemOnlineStatusEnum.UnknownStatus };
        }
    }

    public class SystemOpenStatusInfo
    {
        public SystemOpenStatusInfo()
        {
            // An empty array instead of null lets callers enumerate the messages without a null
            // check.
            MessagesByKey = new KeyValuePair<string, string>[0];
            ConfigurationTimeStamp = 0;
            SystemStatus = SystemOnlineStatusEnum.UnknownStatus;
        }
        public SystemOnlineStatusEnum SystemStatus { get; set; }
        public IEnumerable<KeyValuePair<string, string>> MessagesByKey { get; set; }
        public long ConfigurationTimeStamp { get; set; }
    }
}
