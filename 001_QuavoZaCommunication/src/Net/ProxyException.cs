/*
 * Defines an exception for proxy failures, built from a message and optionally the causing
 * exception.
 */
using System;

namespace QuavoZa.Communication.Net
{
    public class ProxyException : Exception {
        public ProxyException(string message, Exception innerException) : base(message, innerException) {
        }

        public ProxyException(string message) : base(message) {
        }
    }
}
