/*
 * A service with a numeric id that turns an incoming buffer into a link response.
 */
using QuavoZa.Communication.Bumblebee.Network;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
    public interface IRelayService
    {
        int ServiceId { get; }
        IBinaryLinkResponse Respond(byte[] inbuffer);
    }
}
