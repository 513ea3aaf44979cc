/*
 * Client side of the binary link. GetSendData turns a caller's timeout into a
 * FirstCallTimeOutHandler and sends the buffer through HttpBumblebeeClient, with headers that the
 * server's Receive reads. Once ten seconds have passed, the handler probes the same endpoint once
 * with an echo request to decide whether the network is down, and caches the result. The probe
 * runs under EchoTimeoutHandler, which has a fixed five-second limit and never reports network
 * failure, so a probe never starts another probe.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using QuavoZa.Communication.Bumblebee.Network.Http;

namespace QuavoZa.Communication.Bumblebee.Network
{   
	public class BinarySocketClient : IBinaryLink
	{
        /// <summary>
        /// Gets the send data.
        /// </summary>
        public IBinaryLinkResponse GetSendData(Uri uri, TimeSpan timeout, Guid clientId, int callId, byte[] buffer)
        {
            ITimeOutHandler firstCallTimeOutHandler = new FirstCallTimeOutHandler(uri, timeout);
            return GetSendData(uri, clientId, callId, buffer, firstCallTimeOutHandler);
        }

        private static IBinaryLinkResponse GetSendData(Uri uri, Guid clientId, int callId, byte[] buffer, ITimeOutHandler timeoutHandler)
        {
			// The timeout header is always sent. Client and call id go out only when set, matching
			// the server's fallbacks of Guid.Empty and 0 for absent headers.
			var customHeaders = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(BinaryServerHelper.TIMEOUT_HEADER, timeoutHandler.TimeoutSeconds.ToString()) };

			if (Guid.Empty != clientId)
			{
				customHeaders.Add(new KeyValuePair<string, string>(BinaryServerHelper.CLIENT_ID_HEADER, clientId.ToString()));
			}

			if (callId != 0)
			{
				customHeaders.Add(new KeyValuePair<string, string>(BinaryServerHelper.CALL_ID_HEADER, callId.ToString()));
			}

			var response = HttpBumblebeeClient.PerformRequest(uri, buffer, timeoutHandler, customHeaders.ToArray());

			return response;
        }

        
        internal class FirstCallTimeOutHandler : ITimeOutHandler
        {
            static readonly TimeSpan MIN_TIMEOUT = TimeSpan.FromSeconds(1);
            static readonly TimeSpan CHECK_CONNECTION_DELAY = TimeSpan.FromSeconds(10);

            private Uri _uri;
            private DateTime _timeoutDateTime;
            private DateTime _checkConnectionAt;
            private bool? networkFailure;
            private bool isCheckingNetworkConnection;
            private static readonly byte[] PING_DATA = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

            public FirstCallTimeOutHandler(Uri uri, TimeSpan timeout)
            {
                _uri = uri;
                _timeoutDateTime = DateTime.Now.Add(timeout);
                _checkConnectionAt = DateTime.Now.Add(CHECK_CONNECTION_DELAY);
                // The header timeout is rounded up to whole seconds with a floor of one: 0.3 s
                // gives 1 and 2.5 s gives 3.
                TimeoutSeconds = (int)Math.Ceiling(Math.Max(MIN_TIMEOUT.TotalSeconds, timeout.TotalSeconds));
            }

            public bool HasTimedOut
            {
                get { return DateTime.Now > _timeoutDateTime; }
            }
            
            public bool NetworkFailure
            {
                get
                {
                    // Once the probe has run, its outcome is kept for the lifetime of this
                    // handler.
                    if (networkFailure.HasValue)
                    {
                        return networkFailure.Value;
                    }

                    var now = DateTime.Now;
                    // Before the ten-second mark, or while a probe is in progress, no failure is
                    // reported. The flag is never cleared, so at most one probe runs per handler.
                    if (now > _checkConnectionAt && !isCheckingNetworkConnection)
                    {
                        isCheckingNetworkConnection = true;
                        // Call id 0 and the echo client id make the server classify this as an
                        // echo request.
                        var response = BinarySocketClient.GetSendData(_uri, BinaryServerHelper.ECHO_CLIENT_ID, 0, PING_DATA, new EchoTimeoutHandler());
                        networkFailure = response.ResponseType != BinaryLinkResponseType.Success;
                        return networkFailure.Value;
                    }

                    return false;
                }
            }

            public int TimeoutSeconds { get; private set; }
        }

        internal class EchoTimeoutHandler : ITimeOutHandler
        {
            static readonly TimeSpan ECHO_TIMEOUT = TimeSpan.FromSeconds(5);
            private DateTime _timeout;

            public EchoTimeoutHandler()
            {
                _timeout = DateTime.Now.Add(ECHO_TIMEOUT);
            }

            public bool HasTimedOut
            {
                get { return DateTime.Now > _timeout; }
            }

            public bool NetworkFailure
            {
                get { return false; }
            }

            public int TimeoutSeconds
            {
                get { return (int)ECHO_TIMEOUT.TotalSeconds; }
            }
        }
	}
}
