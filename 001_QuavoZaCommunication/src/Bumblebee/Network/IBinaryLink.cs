/*
 * Sends one client call's byte buffer to a URI within a timeout.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network
{
    public interface IBinaryLink
    {
        IBinaryLinkResponse GetSendData(Uri uri, TimeSpan timeout, Guid clientId, int callId, byte[] buffer);
    }
}
