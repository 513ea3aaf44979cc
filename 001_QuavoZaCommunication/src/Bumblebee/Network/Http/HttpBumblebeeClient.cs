/*
 * Sends a binary request body as an HTTP POST and turns the reply into an IBinaryLinkResponse.
 * Connections come from one static pool shared by all calls and matched by URI. After the call a
 * connection goes back to the pool, or is disposed if the call threw. Waiting on the send and on
 * reading the body is done in one-second steps, so the caller's ITimeOutHandler can end the call
 * early. The reply starts with a fixed-size header, checked by BinaryServerHelper, that gives the
 * payload length and response type. Failures come back as responses with a ConnectionFail or
 * Timeout type rather than as exceptions.
 */
using QuavoZa.Communication.Bumblebee.Network.Http.Helpers;
using QuavoZa.Communication.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace QuavoZa.Communication.Bumblebee.Network.Http
{
    public class HttpBumblebeeClient
    {
        /// <summary>
        /// Shared by all threads; every call into it in this class is also wrapped in lock
        /// (connectionCache).
        /// </summary>
        private static ICache<HttpBumblebeeConnection> connectionCache = new InMemoryCache<HttpBumblebeeConnection>();
        private static readonly IQuavoZaLogger logger = QuavoZaLogManager.GetLogger(typeof(HttpBumblebeeClient));
        private static readonly TimeSpan WAIT_LOOP_INTERVAL = TimeSpan.FromSeconds(1);
        
        /// <summary>
        /// Returns true once the task has finished. While the task runs, each one-second wait is
        /// followed by a check of the handler, timeout first and then network failure, and the
        /// first condition found set fills response and returns false. Task.Wait rethrows a faulted
        /// task's exception, which the catch in PerformRequest handles.
        /// </summary>
        private static bool Wait(Task task, Uri uri, ITimeOutHandler timeOutHandler, out IBinaryLinkResponse response)
        {
            response = null;
            while(!task.Wait(WAIT_LOOP_INTERVAL) && task.Status != TaskStatus.RanToCompletion)
            {
                if (timeOutHandler.HasTimedOut)
                {
                    response = new BinaryLinkResponse() { ErrorMessage = "Call to " + uri.ToString() + " timed out after " + timeOutHandler.TimeoutSeconds.ToString() + " seconds", ResponseType = BinaryLinkResponseType.Timeout };
                    return false;
                }
                if (timeOutHandler.NetworkFailure)
                {
                    response = new BinaryLinkResponse() { ErrorMessage = "Call to " + uri.ToString() + " failed", ResponseType = BinaryLinkResponseType.ConnectionFail };
                    return false;
                }
            }
            return true;
        }
        public static IBinaryLinkResponse PerformRequest(Uri uri, byte[] data, ITimeOutHandler timeOutHandler, IEnumerable<KeyValuePair<string, string>> headers)
        {
            Exception exception = null;
            HttpBumblebeeConnection connection = null;
            try 
            {
                lock (connectionCache)
                {
                    // Reuses a free connection for the same absolute URI or creates a new one; a
                    // created connection is added to the pool as in use.
                    connection = connectionCache.Acquire(item => item.EqualUriAndHeaders(uri), () =>
                    {
                        logger.Debug($"Constructing new connection for url '{uri}'.");
                        LogDebugInformation();
                        return HttpBumblebeeConnection.Create(uri);
                    });
                }

                IBinaryLinkResponse toReturn = null;
                var content = new System.Net.Http.ByteArrayContent(data);
                // The content type is always set to multipart/form-data, and each caller header is
                // then added to the content headers.
                content.Headers.ContentType = new MediaTypeHeaderValue("multipart/form-data");
                foreach (var kvp in headers)
                {
                    content.Headers.Add(kvp.Key, kvp.Value);
                }

                var postAsyncTask = connection.PostAsync(uri, content);
                if (!Wait(postAsyncTask, uri, timeOutHandler, out toReturn))
                    return toReturn;

                var resultResponse = postAsyncTask.Result;
                // A non-success HTTP status throws here, and the call ends in the ConnectionFail
                // response built after the catch.
                resultResponse.EnsureSuccessStatusCode();

                var readTask = resultResponse.Content.ReadAsByteArrayAsync();
                if (!Wait(readTask, uri, timeOutHandler, out toReturn))
                    return toReturn;

                toReturn = ParseResponse(resultResponse, readTask.Result);

                return toReturn;
            }
            catch (Exception ex) 
            {
                logger.Warn($"Exception occured while performing request to '{uri}'.", ex);
                exception = ex;

                // The failed connection is disposed and removed from the pool instead of being
                // reused. Setting it to null keeps the finally block from releasing it.
                if (connection != null)
                {
                    lock (connectionCache)
                    {
                        logger.Debug($"Disposing connection for url '{uri}'.");
                        connectionCache.TryDispose(connection);
                    }
                    connection = null;
                }

                LogDebugInformation();
            }
            finally
            {
                // On a normal return, including a timeout response from Wait, the connection goes
                // back to the free list for the next request to the same URI.
                if (connection != null)
                {
                    lock (connectionCache)
                    {
                        connectionCache.TryRelease(connection);
                    }
                    connection = null;
                }
            }

            logger.Error($"Rethrowing exception due to exception while performing request to '{uri}'.", exception);
            LogDebugInformation();
            // Reached only after the catch has run, so exception is non-null here.
            return new BinaryLinkResponse() { ErrorMessage = "Exception while performing request to url " + uri.ToString() + ": " + exception.Message, ResponseType = BinaryLinkResponseType.ConnectionFail };                        
        }

        private static void LogDebugInformation()
        {
            if (logger.IsDebugEnabled)
            {
                int free;
                int inUse;
                lock (connectionCache)
                {
                    free = connectionCache.FreeItems;
                    inUse = connectionCache.UsedItems;
                }
                logger.Debug($"Connection cache consists of {free} free items and {inUse} used items.");
            }
        }

        
        /// <summary>
        /// Replaces control characters other than CR and LF with '?', so the bytes 0x01 0x41 0x0A
        /// become "?A" followed by a newline.
        /// </summary>
        private static string CleanUpString(string s)
        {
            return new string(s.Select(c => char.IsControl(c) && c != '\r' && c != '\n' ? '?' : c).ToArray());
        }
        /// <summary>
        /// Formats the response headers and the reply's binary header. The header is shown first as
        /// ASCII text with control characters masked, then as hyphen-separated hex bytes from
        /// BitConverter.
        /// </summary>
        private static string GetDebugInfo(System.Net.Http.HttpResponseMessage responseMessage, byte[] mmHeader)
        {
            var responseHeaders = responseMessage.Headers;
            return $"{{{responseHeaders}}} {{{CleanUpString(Encoding.ASCII.GetString(mmHeader))}: {BitConverter.ToString(mmHeader)}}}";        
        }

        /// <summary>
        /// Splits the reply into the fixed-size header and the body that follows it. The length
        /// from CheckHeader decides how many bytes after the header form the body. A Success type
        /// returns the body as data; any other type decodes the body as UTF-8 text into
        /// ErrorMessage.
        /// </summary>
        private static IBinaryLinkResponse ParseResponse(System.Net.Http.HttpResponseMessage responseMessage, byte[] responseData)
        {
            var headerSize = BinaryServerHelper.GetHeaderLength();
            byte[] mmheader = new byte[headerSize];
            Buffer.BlockCopy(responseData, 0, mmheader, 0, mmheader.Length);
            int length;
            BinaryLinkResponseType responseType;

            BinaryServerHelper.CheckHeader(mmheader, out length, out responseType);

            var responseBody = new byte[length];
            Buffer.BlockCopy(responseData, headerSize, responseBody, 0, length);

            if (responseType == BinaryLinkResponseType.Success)
            {
                return new BinaryLinkResponse() { Data = responseBody, ResponseType = BinaryLinkResponseType.Success };
            }
            else
            {
                return new BinaryLinkResponse() { ErrorMessage = Encoding.UTF8.GetString(responseBody), ResponseType = responseType };                        
            }
        }
    }
}
