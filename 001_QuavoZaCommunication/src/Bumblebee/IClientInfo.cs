/*
 * Read-only client description: identifier, display text, description and raw image bytes.
 */
namespace QuavoZa.Communication.Bumblebee
{
    public interface IClientInfo
    {
        string Id { get; }
        string Text { get; }
        string Description { get; }
        byte[] ImageData { get; }
    }
}
