using System;

namespace QuavoZa.Communication.Net
{
  /// <summary>
  /// This interface and related functionality is useful when a system is divided into multiple services, that may
  /// become unavailable, offline or otherwise in a non-operational state.
  /// </summary>
  public interface IServiceQualityAndStateHandler
  {
    /// <summary>
    /// Reports whether this service is online, on a backup, offline, unavailable or in an exception
    /// state.
    /// </summary>
    ServiceStateEnum GetServiceState();

    String GetServiceStateDescription();
  }
}
