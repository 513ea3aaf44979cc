/*
 * Keeps weakly referenced receivers of connection change notifications and calls them when the
 * best protocol address or the connection status changes. Each registration gets its own counter
 * key. Every notification first takes a snapshot of live receivers, pruning entries whose target
 * is gone or whose IsDisposed property reads true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoZa.Communication.Net.BinaryClientSupport
{
    internal class ConnectionStatusChangedCallbackHandler
    {
        private Dictionary<int, WeakReference<IConnectionChangesCallback>> callbackObjects = new Dictionary<int, WeakReference<IConnectionChangesCallback>>();
        private int notificationIndexCounter = 0;

        /// <summary>
        /// Registering the same receiver twice creates two entries, so it is then notified twice
        /// per event.
        /// </summary>
        public void AddConnectionChangesCallbackObject(IConnectionChangesCallback selectReceiver)
        {
            lock (callbackObjects)
            {
                var wr = new WeakReference<IConnectionChangesCallback>(selectReceiver);
                callbackObjects.Add(notificationIndexCounter, wr);
                notificationIndexCounter++;
            }
        }

        internal void sendBestProtocolChanges()
        {
            // Receivers are called outside the lock on a snapshot array. A callback that registers
            // another receiver therefore does not block, and a receiver added during a
            // notification first hears the next one.
            foreach (var receiver in getCurrentCallbacks())
            {
                receiver.ConnectionAddressChanged();
            }
        }
        internal void sendStatusChange()
        {
            foreach (var receiver in getCurrentCallbacks())
            {
                receiver.ConnectionStatusChaged();
            }
        }

        private IConnectionChangesCallback[] getCurrentCallbacks()
        {
            lock (callbackObjects)
            {
                var receivers = new List<IConnectionChangesCallback>();
                var receiversToRemove = new List<int>();
                foreach (var key in callbackObjects.Keys)
                {
                    bool keepReceiver = true;
                    var receiver = callbackObjects[key].StrongTarget;
                    if (receiver == null)
                    {
                        receiversToRemove.Add(key);
                        keepReceiver = false;
                    }
                    else
                    {
                        // IsDisposed is looked up by reflection on the receiver's runtime type, so
                        // receivers without such a property are kept until their target is gone.
                        var pro = receiver.GetType().GetProperty("IsDisposed");
                        if (pro != null)
                        {
                            if ((bool)pro.GetValue(receiver, null) == true)
                            {
                                receiversToRemove.Add(key);
                                keepReceiver = false;
                            }
                        }
                    }
                    if (keepReceiver)
                    {
                        receivers.Add(receiver);
                    }
                }
                // Removal waits until after the loop because changing a Dictionary while
                // enumerating its Keys throws.
                foreach (int key in receiversToRemove)
                {
                    callbackObjects.Remove(key);
                }
                return receivers.ToArray();
            }
        }
    }
}
