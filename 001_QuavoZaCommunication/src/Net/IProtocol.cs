using System;

namespace QuavoZa.Communication.Net
{
  /// <summary>
  /// Inherit this in your protocol implementation.
  /// </summary>
  public interface IProtocol : IDisposable
  {
    /// <summary>
    /// Called only once during initialization when it is created.
    /// </summary>
    /// <param name="selectUri">The parsed first Uri from ConnectionConfiguration, with the protocol-prefix stripped and default protocol-port added if needed.</param>
    void Init(Uri selectUri);

    /// <summary>
    /// The parsed first Uri from ConnectionConfiguration, with the protocol-prefix stripped and default protocol-port added if needed.
    /// </summary>
    Uri Uri { get; }

    /// <summary>
    /// The name of the protocol.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// The shortname (no spaces) of the protocol.
    /// </summary>
    string ShortName { get; }

    /// <summary>
    /// Sends the buffer and returns the received data.
    /// </summary>
    /// <param name="selectSocketCancelator">If you don't use select use a BackgroundWorkerSocketCancelator to know when to let go of the handle.</param>
    /// <param name="initializationFeedback">If you're making accurate estimates of the overhead in the send, receive pattern you might want to let them know.</param>
    byte[] GetSendData(byte[] buffer, TimeSpan timeOut, ISocketCancelator selectSocketCancelator, IFeedback initializationFeedback, long[] feedbackData );

    /// <param name="serviceQuality">In the range 0-100 where &lt;= 0 means unknown and >= 100 means perfect.</param>
    void GetServiceState(TimeSpan timeOut, out ServiceStateEnum serviceState, out Int32 serviceQuality,
      out Int32 selectProtocolVersion, out String serviceStateDescription);

    /// <summary>
    /// If possible free connections.
    /// </summary>
    void Reset();

    /// <summary>
    /// Observe that it is not required to trace the first occurrence of a "host configuration conflict" type of error
    /// however, we need to know if the flag is false to avoid recurring traces for all ever upcoming calls. 
    /// </summary>
    bool HostConfigurationConflictFound { get; }

    /// <summary>
    /// Returns the overhead time - over and above the actual remote server real time - in milliseconds.
    /// </summary>
    int EstimatedAverageOverheadRoundTripTime { get; } // [ms.]

    /// <summary>
    /// All implementers must support proxies.
    /// </summary>
    bool IsUsingProxy();
  }
}
