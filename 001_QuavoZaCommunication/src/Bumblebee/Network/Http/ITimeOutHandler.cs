/*
 * Exposes timeout and network-failure flags and the timeout length in seconds.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network.Http
{
    public interface ITimeOutHandler
    {
        bool HasTimedOut { get; }
        bool NetworkFailure { get; }
        Int32 TimeoutSeconds { get; }
    }
}
