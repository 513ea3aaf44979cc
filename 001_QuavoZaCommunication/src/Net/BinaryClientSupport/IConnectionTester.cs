/*
 * Exposes a disposed flag and a void, parameterless call to test the connection in the background.
 */
namespace QuavoZa.Communication.Net.BinaryClientSupport
{
  interface IConnectionTester
  {
    bool IsDisposed { get; }

    void BackgroundTestConnection();
  }
}
