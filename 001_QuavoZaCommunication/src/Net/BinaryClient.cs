using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;
using QuavoZa.Communication.Net.BinaryClientSupport;

namespace QuavoZa.Communication.Net
{
    /// <summary>
    /// Represents a cleint that can downlaod and upload binary data with different protocols,
    /// not limited to http. 
    /// </summary>

    public class BinaryClient: IWebSocket, IDisposable
    {

        /// <summary>
        /// Returns a list of the implemented protocols for this client;
        /// </summary>
        ///
        public static Type[] GetKnownProtocolTypes() {
            // Builds a new array on each call, so callers may change it without affecting later
            // calls.
            return new Type[] {
                typeof(HttpProtocolClient),
                typeof(WebClientBinaryProtocolNoPadding),
                typeof(WebClientBinaryProtocolWithPadding),
                typeof(WebClientXMLProtocol)};
        }

        /// <summary>
        /// Created as a field initializer so it already exists when the constructor hands it to
        /// GoodConnectionProvider.
        /// </summary>
        ConnectionStatusChangedCallbackHandler connectionStatusChangedCallbackHandler = new ConnectionStatusChangedCallbackHandler();

        public void AddConnectionChangesCallbackObject(IConnectionChangesCallback selectReceiver) {
            connectionStatusChangedCallbackHandler.AddConnectionChangesCallbackObject(selectReceiver);
        }

        /// <summary>
        /// Refreshed under lock(this) at the start of every GetSendData, before a protocol is
        /// chosen, so failed sends count as traffic too.
        /// </summary>
        DateTime lastTraffic = DateTime.Now;
        DateTime lastConnectionCheck = DateTime.Now;

        /// <summary>
        /// Kept apart from lock(this), so disposal checks never wait behind the address-hold
        /// locking.
        /// </summary>
        object lockIsDisposed = new object();
        bool isDisposed;

        /// <summary>
        /// Represents a connection towards a server BinaryServer with choice of protocol. 
        /// </summary>
        /// <param name="selectUri"></param>
        /// <param name="notUsed"></param>
        /// <param name="selectInitialTimeOut"></param>
        public BinaryClient(Uri selectUri, Type[] notUsed, TimeSpan selectInitialTimeOut)
            : this(new Uri[] { selectUri }, notUsed, selectInitialTimeOut) {
        }

        /// <summary>
        /// Represents a connection towards a server BinaryServer with choice of protocol. 
        /// </summary>
        /// <param name="selectUris"></param>
        /// <param name="notUsed1"></param>
        /// <param name="notUsed2"></param>
        [Obsolete]
        public BinaryClient(Uri[] selectUris, Type[] notUsed1, TimeSpan notUsed2)
            : this(selectUris, (IFeedback)null) {
        }

        TimeSpan averageStatusRoundtrip = new TimeSpan(1, 0, 0); //lie a little to start.
        object lockAverageStatusRoundtrip = new object();

        void updateAverageStatusRoundtrip(int roundTripMs) {
            lock (lockAverageStatusRoundtrip) {
                // The first sample replaces the one hour start value; later ones are averaged in.
                if (averageStatusRoundtrip.TotalHours >= 1) {
                    averageStatusRoundtrip = new TimeSpan(0,0,0,0, roundTripMs);
                } else {
                    averageStatusRoundtrip = new TimeSpan(0,0,0,0,((int)averageStatusRoundtrip.TotalMilliseconds * 3 + roundTripMs) / 4);
                }
            }
        }

        /// <summary>
        /// TimeSpan is a 64-bit struct, so reads share the writer's lock to avoid torn values in
        /// 32-bit processes.
        /// </summary>
        public TimeSpan AverageStatusRoundtrip {
            get {
                lock (lockAverageStatusRoundtrip) {
                    return averageStatusRoundtrip;
                }
            }
        }

        /// <summary>
        /// Builds one HttpProtocolClient per address, in the same order; an empty array gives an
        /// empty result.
        /// </summary>
        static IProtocol[] createProtocols(Uri[] uris) {
            IProtocol[] res = new IProtocol[uris.Length];

            for (int i = 0; i < res.Length; i++) {
                 res[i] = new HttpProtocolClient();
                 res[i].Init(uris[i]);
            }
            return res;
        }
      
        /// <summary>
        /// Represents a connection towards a server BinaryServer with choice of protocol. 
        /// </summary>
        /// <param name="uri"></param>
        public BinaryClient(Uri uri)
            : this(new Uri[] { uri }, (IFeedback)null) {
        }

        /// <summary>
        /// Represents a connection towards a server BinaryServer with choice of protocol. 
        /// </summary>
        /// <param name="selectUris"></param>
        /// <param name="feedback"></param>
        [Obsolete]
        public BinaryClient(Uri[] selectUris, IFeedback feedback){
            FeedbackHandler.SetProgress(feedback, "will create protocol instnances");
            IProtocol[] protocols = createProtocols(selectUris);
            FeedbackHandler.SetProgress(feedback, "{" + protocols.Length.ToString() + "} instances created");

            // The provider gets the same callback handler, so receivers added through
            // AddConnectionChangesCallbackObject see its status changes.
            goodConnectionProvider = new GoodConnectionProvider(protocols,connectionStatusChangedCallbackHandler, feedback);
            FeedbackHandler.SetProgress(feedback, "Binary client created");  
        }

        /// <summary>
        /// The default time out for initiating a connection.
        /// </summary>
        ///
        public static readonly TimeSpan DEFAULT_INIT_TIME_OUT = StatusCheckingConnection.DEFAULT_INIT_NETWORK_TIME_OUT;

        /// <summary>
        /// Will destroy the connection set.
        /// </summary>
        /// <remarks>
        /// Actively disposes the connection and terminates it.
        /// If not disposed explicitly it will be terminated by garbage collector.
        /// </remarks>
        
        ~BinaryClient() {
            // Dispose never calls GC.SuppressFinalize, so this still runs after an explicit
            // Dispose and returns at once on the isDisposed flag.
            Dispose();
        }

        private GoodConnectionProvider goodConnectionProvider;

        /// <summary>
        /// True if the connection set is destroyed.
        /// </summary>

        public bool IsDisposed {
            get {
                lock (lockIsDisposed) {
                    return isDisposed;
                }
            }
        }

        /// <summary>
        /// Destroys the connection.
        /// </summary>

        public void Dispose() {
            lock (lockIsDisposed) {
                if (isDisposed) return;

                // Set before disposing the provider, so a second call returns early even if that
                // disposal throws.
                isDisposed = true;
                try {
                    goodConnectionProvider.Dispose();
                    // From here on, members that read these fields must pass testIsDisposed first.
                    goodConnectionProvider = null;
                    connectionStatusChangedCallbackHandler = null;
                } catch {
                }
            }
        }

        /// <summary>
        /// Returns the last know connection status.
        /// </summary>
        /// 
        public ConnectionStatusEnum Status {
            get {
                testIsDisposed();
                return goodConnectionProvider.Status;
            }
        }

        /// <summary>
        /// Will try to connect, if status is not available. 
        /// </summary>
        /// <param name="testTimeOut"></param>
        /// <returns></returns>
        public bool TestIsConnected(TimeSpan testTimeOut) {
            return TestIsConnected(testTimeOut, (IFeedback)null);
        }

        /// <summary>
        /// Will try to connect, if status is not available. 
        /// </summary>
        /// <param name="testTimeOut"></param>
        /// <param name="selectFeedback"></param>
        /// <returns></returns>
        public bool TestIsConnected(TimeSpan testTimeOut, IFeedback selectFeedback) {
            testIsDisposed();
            if (Status == ConnectionStatusEnum.Connected) return true;
           
            // Only the Unknown state starts a background attempt; other states just wait for the
            // status to change.
            if (Status == ConnectionStatusEnum.Unknown) {
                //Might as well try a connection it is in the unknown state.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(tryConnectInBackground_DoWork);
                bw.RunWorkerAsync();
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            int loopTest =1;
            // Back-dated two seconds so the first pass through the loop paints at once.
            DateTime lastPaint = DateTime.Now.AddSeconds(-2);
            // Polls every 10 ms until connected or out of time; a zero or negative timeout skips
            // the loop.
            while (testTimeOut > sw.Elapsed && Status != ConnectionStatusEnum.Connected) {
                Thread.Sleep(10);

                if (selectFeedback != null) {

                    if (DateTime.Now.Subtract(lastPaint).TotalMilliseconds > 500) {
                        // Shows one to five dots, one more each half second, then starts again at
                        // one.
                        FeedbackHandler.SetProgress(selectFeedback, "Connecting" + new string('.', loopTest));
                        lastPaint = DateTime.Now;
                        loopTest += 1;
                        if (loopTest == 6) loopTest = 1; 
                    }
                }

            }

            // Read once more after the loop, so a connection made right at the timeout still
            // counts.
            return Status == ConnectionStatusEnum.Connected;
        }

        void tryConnectInBackground_DoWork(object sender, DoWorkEventArgs e) {
            try {
                goodConnectionProvider.TryConnect();
            } catch { 
                //Triggered by network connections, keep quiet since this is not in the main thread.
                //may checl the status later if wanted, but this should happen through status changed event.
            }
        }
        /// <summary>
        /// Will finish the selected buffer with the content on the server. 
        /// Not specifying any paramterers in the buffer will not affect the result.
        /// Specifying a name that is not in the server, will cause the server to ignore that
        /// parameter. Specifying an uploadbuffer that is unsuiteble will cause the server to
        /// return it as is.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="timeOut"></param>
        /// <param name="selectSocketCancelator"></param>
        /// <returns></returns>
        public byte[] GetSendData(byte[] buffer, TimeSpan timeOut, ISocketCancelator selectSocketCancelator) {
            return GetSendData(buffer, timeOut, selectSocketCancelator, (IFeedback)null, null);
        }

        /// <summary>
        /// ToString() supplies the object name carried by the exception.
        /// </summary>
        void testIsDisposed() {
            lock (lockIsDisposed) { 
                if (isDisposed) {
                    throw new ObjectDisposedException(ToString());
                }
            }
        }

        private IProtocol protocolToUse;
        
        /// <summary>
        /// Reads the cache and the hold time under the lock but asks the provider outside it, so a
        /// slow search does not block HoldAddress or UnholdAddress.
        /// </summary>
        void UpdateProtocol() {
            bool retrieveNewGoodProtocol;
            IProtocol protocolToUse;
            lock (this) {
                // With no hold set, holdAddressUntil stays at MinValue, so every call asks the
                // provider again.
                retrieveNewGoodProtocol = (this.protocolToUse == null || DateTime.Now > holdAddressUntil);
                protocolToUse = this.protocolToUse;
            }
            if (retrieveNewGoodProtocol) {
                // On failure the cached protocol is left as it was.
                if (!goodConnectionProvider.TryGetGoodProtocol(out protocolToUse))
                    throw new NoConnectionException();
                lock (this) {
                    this.protocolToUse = protocolToUse;
                }
            }
        } 

        /// <summary>
        /// Will finish the selected buffer with the content on the server. 
        /// Not specifying any paramterers in the buffer will not affect the result.
        /// Specifying a name that is not in the server, will cause the server to ignore that
        /// parameter. Specifying an uploadbuffer that is unsuiteble will cause the server to
        /// return it as is.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="timeOut"></param>
        /// <param name="selectSocketCancelator"></param>
        /// <param name="initializationFeedback"></param>
        /// <param name="feedbackData"></param>
        /// <returns></returns>
        public byte[] GetSendData(byte[] buffer, TimeSpan timeOut, ISocketCancelator selectSocketCancelator, IFeedback initializationFeedback, long[] feedbackData) {
            testIsDisposed();

            lock (this) {
                lastTraffic = DateTime.Now;
            }

            // Throws NoConnectionException when the provider has no working address.
            UpdateProtocol();

            //always pass the cancelator and feed that to the protocol.
            return protocolToUse.GetSendData(buffer, timeOut, new DualCancelator(goodConnectionProvider,selectSocketCancelator), initializationFeedback, feedbackData);
        }

        /// <summary>
        /// Normally the currently used addess is reevaluated after each query. If this option is
        /// called with a suitable time span, then the downtime from the consecutive queries is much faster.
        /// </summary>
        /// <param name="selectTimeOut"></param>
        public void HoldAddress(TimeSpan selectTimeOut) {
            lock (this) {
                DateTime dt = DateTime.Now.Add(selectTimeOut);
                // A hold is only ever extended: one ending in five minutes is not cut to one.
                // UnholdAddress clears it.
                if (holdAddressUntil < dt)
                    holdAddressUntil = dt;
            }
        }

        public void UnholdAddress() {
            lock (this) {
                holdAddressUntil = DateTime.MinValue; // Force the code to test a valid address.
            }
        }

        /// <summary>
        /// MinValue means no hold is active.
        /// </summary>
        DateTime holdAddressUntil = DateTime.MinValue;
      
        /// <summary>
        /// Resests the the connections and drop connections that have been idle for more than some seconds.
        /// </summary>
        public void Reset() {
            testIsDisposed();
            goodConnectionProvider.Reset();
        }

        /// <summary>
        /// Returns a string identifing the current address. If no address is estblished
        /// the return will be String.Empty.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentAddress() {
            testIsDisposed();
            IProtocol protocolToUse;

            // Asks the provider directly and leaves the cached protocol used by GetSendData
            // unchanged.
            if (goodConnectionProvider.TryGetGoodProtocol(out protocolToUse)) {
                return protocolToUse.Uri.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a brief readable string identifying the server.  
        /// </summary>
        /// <returns></returns>
        public string GetConnectionName() {
            testIsDisposed();
            string cn = GetCurrentAddress();
            if (cn.EndsWith("/mm/service.aspx")) {
                cn = cn.Substring(0, cn.Length - "/mm/service.aspx".Length);
            }
            if (cn.EndsWith("/service.aspx")) {
                cn = cn.Substring(0, cn.Length - "/service.aspx".Length);
            }
            // With no current address the result is just " (B)".
            return cn + " (B)";
        }

        /// <summary>
        /// Will try to figure out if we are using a proxy server.
        /// </summary>
        /// <returns></returns>
        public bool IsUsingProxy() {
            testIsDisposed();

            // Can throw NoConnectionException, and may replace the cached protocol just as a send
            // would.
            UpdateProtocol();
            return protocolToUse.IsUsingProxy();
        }
    }
}
