/*
 * Broadcasts progress text to any number of callbacks. Code reports through FeedbackObject, and
 * listeners registered under a Guid handle receive each string on the reporting thread.
 */
using QuavoZa.Communication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public static class UIProgressHandler
    {
        public static readonly IProgressFeedback FeedbackObject = new ProgressFeedback();

        internal class ProgressFeedback : IProgressFeedback
        {
            public void FeedbackProgress(string s)
            {
                Action<string>[] listenersCopy;
                lock (listeners)
                {
                    // Copies the listeners under the lock and calls them outside it. Listeners can
                    // then add or remove themselves during a callback without blocking or changing
                    // the collection being enumerated.
                    listenersCopy = listeners.Values.ToArray();
                }
                foreach (var listener in listenersCopy)
                {
                    try
                    {
                        // An exception from one listener is swallowed so the rest still receive
                        // the message.
                        listener(s);
                    }
                    catch
                    {
                    }
                }
            }
        }
        private static Dictionary<Guid, Action<string>> listeners = new Dictionary<Guid, Action<string>>();
        public static void AddListener(Guid handle, Action<string> callback)
        {
            lock (listeners)
            {
                // Indexer assignment: reusing a handle replaces the earlier callback instead of
                // throwing.
                listeners[handle] = callback;
            }
        }

        public static void RemoveListener(Guid handle)
        {
            lock (listeners)
            {
                // An unknown handle is ignored.
                listeners.Remove(handle);
            }
        }
    }
}
