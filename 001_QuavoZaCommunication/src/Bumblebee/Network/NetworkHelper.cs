/*
 * Decides whether HTTP traffic needs a proxy: true only when the system default proxy exists and
 * does not bypass the address, which defaults to the service page address.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Communication.Bumblebee.Network
{
    public static class NetworkHelper
    {
        public static IWebProxy GetDefaultWebProxy()
        {
            return WebRequest.DefaultWebProxy;
        }

        public static bool RequireProxy(Uri uri)
        {
            var proxy = GetDefaultWebProxy();
            return proxy != null && !proxy.IsBypassed(uri);
        }
        
        public static bool RequireProxy()
        {
            return RequireProxy(WideServiceHelper.GetServicePageUri(string.Empty));
        }
    }
}
