/*
 * Client half of the binary HTTP protocol: each call posts a byte array to Uri as
 * multipart/form-data over a pooled HttpClient connection, checks the server's "[MM:" header and
 * returns the body, or turns a server-side exception reply into an exception here. Connections
 * live in one static cache shared by all instances and matched by Uri and default headers; every
 * cache access is made under a lock on the cache object. A failed attempt disposes its connection
 * and is retried once with a fresh one before the last error is wrapped and thrown. Init must set
 * Uri before any request.
 */
using QuavoZa.Communication.Logging;
using QuavoZa.Communication.Net.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace QuavoZa.Communication.Net
{
    /// <summary>
    /// Client side of connection (normaly initiated by workstation). <see cref="IProtocol"/> implementation using <see cref="System.Net.Http.HttpClient"/> for connecting to the server.
    /// </summary>
    public class HttpProtocolClient : IProtocol
    {
        /// <summary>
        /// Static and shared by all instances; Reset replaces the object itself.
        /// </summary>
        private static ICache<IHttpClientConnection> connectionCache = new InMemoryCache<IHttpClientConnection>();
        private static IQuavoZaLogger logger = QuavoZaLogManager.GetLogger(typeof(HttpProtocolClient));

        public DateTime LastUpdate { get; private set; }

        /// <summary>
        /// Create a new instance of this protocol.
        /// </summary>
        public HttpProtocolClient()
        {
            LastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Postpone initialization until Uri is given.
        /// </summary>
        public void Init(Uri uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// The Uri that this protocol is communicating with.
        /// </summary>
        public Uri Uri { get; private set; }

        public string Name
        {
            get
            {
                return ".NET4 Http Protocol Client";
            }
        }

        public string ShortName
        {
            get
            {
                return "B";
            }
        }

        /// <summary>
        /// Performs a call to server at <see cref="Uri"/>.
        /// </summary>
        private byte[] PerformRequest(byte[] data, TimeSpan timeOut)
        {
            return PerformRequest(data, timeOut, new Dictionary<string, string>());
        }
        
        /// <summary>
        /// Performs a call to server at <see cref="Uri"/>.
        /// </summary>
        private byte[] PerformRequest(byte[] data, TimeSpan timeOut, Dictionary<string, string> headers)
        {
            // Two equal timeouts on the stack mean at most two attempts, each with the full
            // timeout; e.g. 30 s allows up to about 60 s of waiting before the final throw.
            var times = new Stack<TimeSpan>();
            times.Push(timeOut);
            times.Push(timeOut);

            Exception lastException = null;

            while (times.Count > 0)
            {
                var currentTimeOut = times.Pop();

                // Acquire connection.
                IHttpClientConnection connection = null;
                try
                {
                    lock (connectionCache)
                    {
                        // Reuses a free connection whose Uri and header dictionary match exactly,
                        // else the factory builds one; the header set is part of the match, so
                        // service-state calls and data calls use separate connections.
                        connection = connectionCache.Acquire(
                            item => item.EqualUriAndHeaders(Uri, headers),
                            () =>
                            {
                                logger.Debug($"Constructing new connection for url '{Uri}'.");
                                LogDebugInformation();
                                return HttpClientConnection.Create(Uri, headers);
                            });
                    }

                    // Perform request.
                    byte[] result = null;
                    ByteArrayContent content = new ByteArrayContent(data);
                    content.Headers.ContentType = new MediaTypeHeaderValue(BinaryServer.CONTENT_TYPE_POST_BINARY);
                    var resultTask = connection.PostAsync(Uri, content);

                    // Inspect result.
                    resultTask.Wait((int)currentTimeOut.TotalMilliseconds);
                    // If the post has not finished within the timeout, e.g. 30000 ms for 30 s, the
                    // assertion fails this attempt.
                    Assert.AreEqual<HttpRequestException>(resultTask.Status, System.Threading.Tasks.TaskStatus.RanToCompletion,
                            string.Format("Request to {0} reached timeout of {1} ms.", Uri.ToString(), currentTimeOut.TotalMilliseconds));

                    var response = resultTask.Result;
                    // Non-2xx status codes throw here and count as a failed attempt, just like a
                    // timeout.
                    response.EnsureSuccessStatusCode();

                    var readDataTask = response.Content.ReadAsByteArrayAsync();
                    readDataTask.Wait((int)currentTimeOut.TotalMilliseconds);
                    // ParseResponse validates the header and throws for a server-side exception
                    // reply, which also leads to a retry.
                    result = ParseResponse(response, readDataTask.Result);
                    Assert.IsNotNull(result, "Request to '" + Uri.ToString() + "' yielded no result.");

                    return result;
                }
                catch (Exception ex)
                {
                    logger.Warn($"Exception occured while performing request to '{Uri}'.", ex);
                    lastException = ex;

                    // Destroy connection.
                    if (connection != null)
                    {
                        lock (connectionCache)
                        {
                            logger.Debug($"Disposing connection for url '{Uri}'.");
                            // A failed connection is removed from the pool and disposed instead of
                            // being released for reuse.
                            connectionCache.TryDispose(connection);
                        }
                        connection = null;
                    }

                    LogDebugInformation();
                    // Moves on to the next timeout on the stack; when none is left the loop ends
                    // and the last exception is wrapped below.
                    continue;
                }
                finally
                {
                    if (connection != null)
                    {
                        lock (connectionCache)
                        {
                            // This releases the connection for reuse only on success, because the
                            // catch path clears the variable first.
                            // A connection from a cache that Reset has replaced is not in the
                            // current cache, so it is disposed instead of released.
                            if (connectionCache.InUse(connection))
                            {
                                connectionCache.Release(connection);
                            }
                            else
                            {
                                connectionCache.TryDispose(connection);
                            }
                        }
                        connection = null;
                    }
                }
            }
            logger.Error($"Rethrowing exception due to exception while performing request to '{Uri}'.", lastException);
            LogDebugInformation();
            // Only the second failure is attached here; the first one is logged as a warning and
            // then overwritten.
            throw new Exception(string.Format("Exception while performing request to url {0}.", Uri.ToString()), lastException);
        }

        private static void LogDebugInformation()
        {
            int usedItems, freeItems;
            lock (connectionCache)
            {
                // Both counts are read under the same lock so they describe one moment of the
                // cache; logging happens outside it.
                freeItems = connectionCache.FreeItems;
                usedItems = connectionCache.UsedItems;
            }
            logger.Debug($"Connection cache consists of {freeItems} free items and {usedItems} used items.");
        }

        /// <summary>
        /// Cleans up given string. Removes bad control characters.
        /// </summary>
        private static string CleanUpString(string s)
        {
            // Keeps printable text plus CR and LF and turns every other control character into
            // '?', so a binary header can be logged; e.g. a zero byte becomes '?'.
            return new string(s.Select(c => !char.IsControl(c) || c == '\r' || c == '\n' ? c : '?').ToArray());
        }

        /// <summary>
        /// Generates a human-readable string for debugging purposes.
        /// </summary>
        private static string GetDebugInfo(HttpResponseMessage responseMessage, byte[] mmHeader)
        {
            HttpResponseHeaders headers = responseMessage.Headers;
            // Shows the HTTP headers, then the 18 header bytes both as cleaned text and as
            // dash-separated hex pairs from BitConverter.ToString.
            return "{" + headers.ToString() + "} {" + CleanUpString(System.Text.Encoding.ASCII.GetString(mmHeader)) + ": " + BitConverter.ToString(mmHeader) + "}";
        }

        /// <summary>
        /// Parses response send from the server.
        /// </summary>
        private static byte[] ParseResponse(HttpResponseMessage responseMessage, byte[] responseData)
        {
            MemoryStream responseStream = new MemoryStream(responseData);
            HttpResponseHeaders headers = responseMessage.Headers;

            // 18 bytes: "[MM:" at 0-3, version at 4-5, ':' at 6, reply type digit at 7, ':' at 8,
            // eight hex length digits at 9-16 and ']' at 17, matching what BinaryProtocolServer
            // writes.
            byte[] mmHeader = new byte[BinaryServer.DATA_RESPONSE_BEGINING.Length + 2 /* dd */ + 3 /* :X: */ + 8 + 1 /* 000000C8] */];
            // With fewer than 18 bytes of data the rest of the array stays zero, so the prefix
            // check below fails.
            responseStream.Read(mmHeader, 0, mmHeader.Length);

            Assert.AreEqual<UnexpectedServerResonseException>(
                System.Text.Encoding.ASCII.GetString(mmHeader, 0, 4),
                BinaryServer.DATA_RESPONSE_BEGINING /* [MM: */, 
                "Illegal content: MM header could not be found." + Environment.NewLine + GetDebugInfo(responseMessage, mmHeader));
            
            Assert.AreEqual<UnexpectedServerResonseException>(
                System.Text.Encoding.ASCII.GetString(mmHeader, 4, 2), 
                BinaryServer.DATA_RESPONSE_VERSION /* dd */, 
                "Illegal content: MM version is bad." + Environment.NewLine + GetDebugInfo(responseMessage, mmHeader));
            
            // E.g. "000000C8" parses as 200; bytes past this length are server padding and are
            // never read.
            int size = int.Parse(System.Text.Encoding.ASCII.GetString(mmHeader, 9, 8), System.Globalization.NumberStyles.HexNumber);

            byte[] body = new byte[size];
            responseStream.Read(body, 0, size);

            // Data (0) and ServiceState (2) pass; Exception (1) fails with the body decoded as
            // UTF-8, which is the server's exception message.
            Assert.AreNotEqual<FormatException>((BinaryServer.ResponseTypeEnum)int.Parse(System.Text.Encoding.ASCII.GetString(mmHeader, 7, 1)), BinaryServer.ResponseTypeEnum.Exception, () => System.Text.Encoding.UTF8.GetString(body));

            return body;
        }

        /// <summary>
        /// Get response from server for given data.
        /// </summary>
        public byte[] GetSendData( byte[ ] buffer , TimeSpan timeOut ,ISocketCancelator selectSocketCancelator ,IFeedback initializationFeedback  , long[ ] feedbackData )
        {
            // Sends the buffer as is, with no extra headers, so the server treats it as a data
            // request and passes it to its handler.
            return PerformRequest(buffer, timeOut);
        }

        /// <summary>
        /// Get state / quality of server.
        /// </summary>
        public void GetServiceState( TimeSpan timeOut , out ServiceStateEnum serviceState , out int serviceQuality , out int selectProtocolVersion , out string serviceStateDescription )
        {
            try
            {
                // An empty body with mm-requestType set to the enum name makes BinaryServer answer
                // with packed service state instead of calling the handler.
                var result = PerformRequest(
                    new byte[0], 
                    timeOut,
                    new Dictionary<string, string> {{ BinaryServer.HEADER_REQUEST_TYPE, BinaryServer.RequestTypeEnum.ServiceStateResquest.ToString() }});

                ServiceStatePacking.Unpack( result , out serviceState , out serviceQuality , 
                    out selectProtocolVersion, out serviceStateDescription);     
                // The unpacked version must equal 6 from DATA_RESPONSE_VERSION; otherwise the
                // catch reports the mismatch as the state description.
                Assert.AreEqual<UnexpectedServerResonseException>(selectProtocolVersion, int.Parse( BinaryServer.DATA_RESPONSE_VERSION ) , "Wrong protocol version {" + selectProtocolVersion + "} while " + BinaryServer.DATA_RESPONSE_VERSION + " was expected" ); 
            }
            catch( Exception exception )
            {
                // Any failure, including a timeout on both attempts, is reported through the out
                // values instead of being thrown, with state Exception and zero quality and
                // version.
                serviceQuality				= 0;
                serviceState				= ServiceStateEnum.Exception;
                serviceStateDescription		= exception.Message;
                selectProtocolVersion		= 0;
            }
        }

        /// <summary>
        /// Reset all stored connections.
        /// </summary>
        public void Reset()
        {
            lock (connectionCache)
            {
                // The old cache's free connections are disposed; the ones in use are disposed when
                // they come back. Because the cache is static, this affects every instance.
                connectionCache.Clean(0, false);
                connectionCache = new InMemoryCache<IHttpClientConnection>();
            }
        }

        public bool HostConfigurationConflictFound
        {
            get
            {
                return false;
            }
        }

        public int EstimatedAverageOverheadRoundTripTime
        {
            get
            {
                return 0;
            }
        }

        public void Dispose()
        {
            Reset();
        }

        /// <summary>
        /// Returns True if this protocol is using proxy. false otherwise.
        /// </summary>
        public bool IsUsingProxy()
        {
            // Asks the system proxy settings whether Uri bypasses the proxy; true means requests
            // go through it.
            return HttpClientConnection.IsUsingProxy(Uri);
        }
    }
}
