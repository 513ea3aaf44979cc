/*
 * Pool of reusable items split into a free list and a used list. Acquire moves the first matching
 * free item to the used list, or builds a new one. Release and TryRelease move an item back, and
 * TryDispose removes it from both lists and disposes it. Clean trims free items above a size limit
 * and can wait until every item is released. When both locks are needed they are taken in the same
 * order: acquireLock, then syncLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuavoZa.Communication.Net.Helpers
{
    public class InMemoryCache<T> : ICache<T>
    {
        private List<T> freeItems = new List<T>();
        private List<T> usedItems = new List<T>();
        private object syncLock = new object();
        /// <summary>
        /// Held by Acquire and Clean around their list changes, so Clean's trimming and waiting
        /// cannot interleave with items being handed out.
        /// </summary>
        private object acquireLock = new object();
        private AutoResetEvent allReleasedEvent = new AutoResetEvent(false);

        public int TotalItems
        {
            get
            {
                lock (this.syncLock)
                {
                    return this.FreeItems + this.UsedItems;
                }
            }
        }

        public int FreeItems
        {
            get
            {
                lock (this.syncLock)
                {
                    return this.freeItems.Count;
                }
            }
        }

        public int UsedItems
        {
            get
            {
                lock (this.syncLock)
                {
                    return this.usedItems.Count;
                }
            }
        }

        /// <summary>
        /// The comparer picks which free item fits; the first match in the free list is reused.
        /// With no match, or an empty free list, a new item is built.
        /// </summary>
        public T Acquire(Func<T, bool> comparer, Func<T> constructor)
        {
            T result;
            lock (this.acquireLock)
            {
                lock (this.syncLock)
                {
                    if (this.freeItems.Count > 0)
                    {
                        result = this.freeItems.FirstOrDefault(x => comparer(x));
                        if (result != null)
                        {
                            this.freeItems.Remove(result);
                            this.usedItems.Add(result);
                            return result;
                        }
                    }
                }
            }
            // Runs outside both locks, so a slow constructor does not block other callers; the new
            // item goes straight to the used list.
            result = constructor();
            lock (this.acquireLock)
            {
                lock (this.syncLock)
                {
                    this.usedItems.Add(result);
                }
            }
            return result;
        }

        public bool InUse(T item)
        {
            lock (this.syncLock)
            {
                return this.usedItems.Contains(item);
            }
        }

        /// <summary>
        /// Does not check membership: an item that was not in use is still added to the free list.
        /// TryRelease does that check first.
        /// </summary>
        public void Release(T item)
        {
            lock (this.syncLock)
            {
                this.usedItems.Remove(item);
                this.freeItems.Add(item);
            }
        }

        public void TryRelease(T item)
        {
            lock (this.syncLock)
            {
                if (this.InUse(item))
                {
                    this.Release(item);
                }
            }
        }

        /// <summary>
        /// Removes the item from whichever list holds it and disposes it if it is IDisposable, even
        /// when the cache did not hold it.
        /// </summary>
        public void TryDispose(T item)
        {
            lock (this.syncLock)
            {
                if (this.usedItems.Contains(item))
                {
                    this.usedItems.Remove(item);
                }
                if (this.freeItems.Contains(item))
                {
                    this.freeItems.Remove(item);
                }
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        public void Clean(int maxItems, bool waitForRelease)
        {
            lock (this.acquireLock)
            {
                lock (this.syncLock)
                {
                    // Example: 3 free and 5 used with maxItems 6 gives a total of 8, so min(3, 8 -
                    // 6) = 2 free items are disposed from the front of the free list.
                    int count = this.TotalItems;
                    if (count <= maxItems)
                    {
                        return;
                    }
                    // Both early returns also skip the wait for release below.
                    if (this.FreeItems == 0)
                    {
                        return;
                    }
                    int itemsToClean = Math.Min(this.FreeItems, this.TotalItems - maxItems);
                    while (itemsToClean-- > 0)
                    {
                        T item = this.freeItems.First();
                        this.TryDispose(item);
                    }
                }
                // Polls every 100 ms while holding acquireLock, so no item can be handed out or
                // added. Release takes only syncLock, so items can still come back.
                if (waitForRelease)
                {
                    while (true)
                    {
                        lock (this.syncLock)
                        {
                            if (this.UsedItems == 0)
                            {
                                break;
                            }
                        }
                        Thread.Sleep(100);
                    }
                    // Runs a second trim once everything has been released, now with all items
                    // free.
                    this.Clean(maxItems, false);
                }
            }
        }
    }
}
