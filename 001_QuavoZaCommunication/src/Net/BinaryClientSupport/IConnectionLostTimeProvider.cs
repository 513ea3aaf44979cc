/*
 * Declares one query returning a nullable TimeSpan, so implementers may report no value.
 */
using System;

namespace QuavoZa.Communication.Net.BinaryClientSupport
{
  interface IConnectionLostTimeProvider
  {
    TimeSpan? GetConnectionLostTime();
  }
}
