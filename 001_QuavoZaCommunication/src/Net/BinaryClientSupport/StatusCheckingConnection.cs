/*
 * Answers whether a protocol's service is online and caches the answer, so repeated checks do not
 * query the service every time. Online results are reused for 2 seconds and offline results for
 * 15. After that GetServiceState is called again under a lock, so concurrent callers wait for that
 * one query.
 */
using System;

namespace QuavoZa.Communication.Net.BinaryClientSupport
{
    internal class StatusCheckingConnection
    {
        internal static readonly TimeSpan SERVICE_STATE_NETWORK_TIME_OUT = new TimeSpan(0, 0, 10);
        internal static readonly TimeSpan DEFAULT_INIT_NETWORK_TIME_OUT = new TimeSpan(0, 0, 30);
        private static readonly TimeSpan BAD_VALUE_TIME_OUT = new TimeSpan(0, 0, 15);
        private static readonly TimeSpan GOOD_VALUE_TIME_OUT = new TimeSpan(0, 0, 2);
        private DateTime lastValueSetTime = DateTime.MinValue;
        private DateTime initialTimeOutEnd;
        private bool? lastValue = null;

        internal StatusCheckingConnection(IProtocol protocol)
        {
            this.Protocol = protocol;
            initialTimeOutEnd = DateTime.Now.Add(DEFAULT_INIT_NETWORK_TIME_OUT);
        }

        public IProtocol Protocol { get; private set; }

        /// <summary>
        /// During the first 30 seconds after construction, the query timeout is the time left in
        /// that window when it exceeds 10 seconds, otherwise 10 seconds. Example: at 5 seconds the
        /// timeout is 25 seconds, and at 25 seconds it is 10.
        /// </summary>
        private TimeSpan getTimeOut()
        {
            if (initialTimeOutEnd > DateTime.Now)
            {
                TimeSpan ret = initialTimeOutEnd.Subtract(DateTime.Now);
                if (SERVICE_STATE_NETWORK_TIME_OUT < ret)
                {
                    return ret;
                }
            }
            return SERVICE_STATE_NETWORK_TIME_OUT;
        }

        public bool IsOnline()
        {
            lock (this)
            {
                if (lastValue.HasValue == true)
                {
                    if (lastValue.Value == true && lastValueSetTime.Add(GOOD_VALUE_TIME_OUT) > DateTime.Now)
                    {
                        return true;
                    }
                    if (lastValue.Value == false && lastValueSetTime.Add(BAD_VALUE_TIME_OUT) > DateTime.Now)
                    {
                        return false;
                    }
                }
                ServiceStateEnum state;
                int r1, r2;
                string r3;
                Protocol.GetServiceState(getTimeOut(), out state, out r1, out r2, out r3);
                // Any state other than Online counts as offline and is cached for the longer
                // period.
                lastValue = state == ServiceStateEnum.Online;
                lastValueSetTime = DateTime.Now;
                return lastValue.Value;
            }
        }
    }
}
