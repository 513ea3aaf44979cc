using System;
using System.Collections.Generic;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;

namespace QuavoZa.Tests
{
    /// <summary>
    /// Hands the client's bytes to the relay registered for their service id, in this process.
    /// </summary>
    public class InProcessLink : IBinaryLink
    {
        private readonly Dictionary<int, IRelayService> _relays = new Dictionary<int, IRelayService>();

        public InProcessLink Add(IRelayService relay)
        {
            _relays[relay.ServiceId] = relay;
            return this;
        }

        public IBinaryLinkResponse GetSendData(Uri uri, TimeSpan timeout, Guid clientId, int callId, byte[] buffer)
        {
            return _relays[RelayHelper.GetServiceId(buffer)].Respond(buffer);
        }
    }
}
