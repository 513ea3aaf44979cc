/*
 * Wraps one HttpClient bound to a URI for use as a pooled connection, built with the system proxy
 * settings for that URI. PostAsync and EqualUriAndHeaders refuse to run after Dispose, which
 * releases the client.
 */
using QuavoZa.Communication.Bumblebee.Network.Http.Helpers;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net;

namespace QuavoZa.Communication.Bumblebee.Network.Http
{
    public class HttpBumblebeeConnection : IDisposable
    {
        private HttpClient client;
        private Uri uri;
        /// <summary>
        /// Ten minutes; applied as HttpClient.Timeout in Create.
        /// </summary>
        private static TimeSpan MAX_TIMEOUT = new TimeSpan(0, 10, 0);
        private bool isDisposed;

        /// <summary>
        /// True only when a system proxy exists and does not bypass this URI.
        /// </summary>
        private static bool IsUsingProxy(System.Uri uri, IWebProxy proxy)
        {
            if (proxy == null)
            {
                return false;
            }
            return !proxy.IsBypassed(uri);
        }

        public Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content)
        {
            AssertNotDisposed();
            return client.PostAsync(uri, content);
        }

        /// <summary>
        /// Only the absolute URIs are compared; no headers are involved in the match.
        /// </summary>
        public bool EqualUriAndHeaders(Uri uri)
        {
            AssertNotDisposed();
            lock (this.uri)
            {
                return this.uri.AbsoluteUri.Equals(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// When a proxy applies, it is used with the default credentials of the current security
        /// context. Otherwise proxying is switched off for the URI.
        /// </summary>
        private static HttpClientHandler CreateClientHandler(Uri uri)
        {
            var handler = new HttpClientHandler();

            var proxy = System.Net.WebRequest.GetSystemWebProxy();
            bool usingProxy = IsUsingProxy(uri, proxy);                       
            if (usingProxy)
            {
                handler.Proxy = proxy;
                handler.UseDefaultCredentials = true;
                handler.UseProxy = true;
                handler.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else
            {
                handler.Proxy = null;
                handler.UseProxy = false;
            }

            return handler;
        }

        public static HttpBumblebeeConnection Create(Uri uri)
        {
            var clientHandler = CreateClientHandler(uri);
            var client = new HttpClient(clientHandler);
            client.Timeout = MAX_TIMEOUT; //Vi förlitar oss helt på vår timeout-handler
            var connection = new HttpBumblebeeConnection() { client = client, uri = uri };
            return connection;
        }

        /// <summary>
        /// Throws a plain Exception once Dispose has run.
        /// </summary>
        public void AssertNotDisposed()
        {
            Assert.IsFalse<Exception>(isDisposed, "This connection is disposed.");
        }

        /// <summary>
        /// A second call returns at once. The first call disposes the client and marks the
        /// connection, so later PostAsync and EqualUriAndHeaders calls throw.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            if (client != null)
            {
                client.Dispose();
                client = null;
            }

            isDisposed = true;
        }

      
    }
}
