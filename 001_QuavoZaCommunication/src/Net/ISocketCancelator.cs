/*
 * Exposes one read-only flag that tells socket operations whether to cancel.
 */
namespace QuavoZa.Communication.Net
{
  public interface ISocketCancelator
  {
    bool CancelOperation { get; }
  }
}
