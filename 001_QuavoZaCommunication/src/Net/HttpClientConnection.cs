using QuavoZa.Communication.Net.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuavoZa.Communication.Net
{
    /// <summary>
    /// Sync and non thread-safe implementation of <see cref="IHttpClientConnection"/>.
    /// </summary>
    public class HttpClientConnection : IHttpClientConnection
    {
        /// <summary>
        /// Wraps one HttpClient bound to a single URI and a fixed set of default headers, so it can
        /// be reused from the connection cache for requests with the same values.
        /// </summary>
        private HttpClient client;
        private Dictionary<string, string> headers;
        private Uri uri;
        private bool isDisposed;
        private object lockObj = new object();
        /// <summary>
        /// This outer limit on HttpClient is ten minutes. Per-call timeouts are enforced by the
        /// caller's waits instead.
        /// </summary>
        private static TimeSpan MAX_TIMEOUT = new TimeSpan(0, 10, 0);
        
        public int PerformedRequests { get; private set; }

        public HttpClientConnection()
        { }

        private static bool IsUsingProxy(Uri uri, IWebProxy proxy)
        {
            if (proxy == null)
            {
                return false;
            }
            return !proxy.IsBypassed(uri);
        }

        /// <summary>
        /// Returns if a proxy is defined for <paramref name="uri"/> using the current system proxy.
        /// </summary>
        public static bool IsUsingProxy(Uri uri)
        {
            return IsUsingProxy(uri, WebRequest.GetSystemWebProxy());
        }

        /// <summary>
        /// Synchroniously call <see cref="HttpClient.PostAsync(Uri, HttpContent)"/>.
        /// Note that <see cref="HttpClientConnection"/> is not thread safe: not using synchronization may result in weird behavior.
        /// </summary>
        public Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content)
        {
            AssertNotDisposed();
            lock (lockObj)
            {
                // The lock protects only the counter, not the client, so concurrent posts still
                // depend on HttpClient's own behaviour.
                PerformedRequests++;
            }
            return client.PostAsync(uri, content);
        }

        /// <summary>
        /// Returns whether this connection is compatible with the request parameters. If this 
        /// instance can be safely reused in another request.
        /// </summary>
        public bool EqualUriAndHeaders(Uri uri, Dictionary<string, string> headers)
        {
            AssertNotDisposed();
            lock (this.headers)
            lock (this.uri)
            {
                // SequenceEqual compares entries in enumeration order, so two dictionaries with
                // the same pairs added in a different order may not be treated as equal.
                return this.headers.SequenceEqual(headers)
                    && this.uri.AbsoluteUri.Equals(uri.AbsoluteUri);
            }
        }

        private static HttpClientHandler CreateClientHandler(Uri uri)
        {
            HttpClientHandler handler = new HttpClientHandler();
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            if (IsUsingProxy(uri, proxy))
            {
                handler.Proxy = proxy;
                // When a proxy applies, the current Windows identity is sent to authenticate
                // against it.
                handler.UseDefaultCredentials = true;
                handler.UseProxy = true;
                handler.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            else
            {
                // Setting UseProxy to false stops HttpClientHandler from falling back to the
                // default system proxy for bypassed hosts.
                handler.Proxy = null;
                handler.UseProxy = false;
            }
            return handler;
        }

        /// <summary>
        /// Create new HTTP connection for <paramref name="uri"/> with default headers <paramref name="headers"/>.
        /// </summary>
        public static IHttpClientConnection Create(Uri uri, Dictionary<string,string> headers)
        {
            var handler = CreateClientHandler(uri);
            HttpClient client = new HttpClient(handler);
            
            client.Timeout = MAX_TIMEOUT;

            foreach (var header in headers)
            {
                // Headers become defaults on the client. The same dictionary instance is kept for
                // later EqualUriAndHeaders comparisons, so callers must not mutate it afterwards.
                client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }

            var result = new HttpClientConnection()
            {
                client = client,
                headers = headers,
                uri = uri
            };

            return result;
        }

        /// <summary>
        /// Checks if current connection is still valid, or has been disposed by another thread.
        /// </summary>
        public void AssertNotDisposed()
        {
            Assert.IsFalse<Exception>(isDisposed, "This connection is disposed.");
        }

        public void Dispose()
        {
            // Calling Dispose more than once is a no-op. After disposal, every public call fails
            // in AssertNotDisposed.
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
