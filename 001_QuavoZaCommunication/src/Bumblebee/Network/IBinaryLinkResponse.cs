/*
 * Outcome of a binary link call: a one-byte status code where Success is 0, any returned data, and
 * an error message text.
 */
namespace QuavoZa.Communication.Bumblebee.Network
{
    public enum BinaryLinkResponseType : byte
    {
        Success = 0,
        ServiceBusy = 1,
        Timeout = 2,
        ServiceUnavailable = 3,
        ServiceException = 4,
        EncryptionError = 5,
        UnknownError = 6,
        AuthenticationFail = 7,
        ServiceOffline = 8,
        ConnectionFail = 9
    }

    public interface IBinaryLinkResponse
    {
        BinaryLinkResponseType ResponseType { get; }
        byte[] Data { get; }
        string ErrorMessage { get; }
    }
}
