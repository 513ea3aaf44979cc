/*
 * Socket cancelator that requests cancellation when its parent does, or when the connection has
 * been reported lost for more than 10 seconds. The parent is asked first. A null lost time means
 * no loss and does not cancel, and exactly 10 seconds still does not.
 */
using System;

namespace QuavoZa.Communication.Net.BinaryClientSupport
{
    internal class DualCancelator : ISocketCancelator
    {
        private static readonly TimeSpan TIME_OUT = TimeSpan.FromSeconds(10);
        private ISocketCancelator parent;
        private IConnectionLostTimeProvider lostTime;
        internal DualCancelator(IConnectionLostTimeProvider connectionLostTimeProvider, ISocketCancelator parentCancelator)
        {
            parent = parentCancelator;
            lostTime = connectionLostTimeProvider;
        }

        public bool CancelOperation
        {
            get
            {
                if (parent.CancelOperation)
                {
                    return true;
                }
                var lt = lostTime.GetConnectionLostTime();
                if (lt != null && lt.Value > TIME_OUT)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
