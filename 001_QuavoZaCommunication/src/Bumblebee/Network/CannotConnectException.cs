/*
 * Exception subclass whose only constructor requires both a message and an inner exception.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network
{
    public class CannotConnectException : Exception
    {
        public CannotConnectException(string msg, Exception innerException) : base(msg, innerException)
        { }
    }
}
