/*
 * Carries one decoded relay command: the caller's token, the method name to invoke and each
 * argument as serialized bytes.
 */
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
    public class CommandData
    {
        public string AuthenticationToken { get; set; }
        public string MethodName { get; set; }
        public List<byte[]> ArgumentData { get; set; }
    }
}
