/*
 * Pools reusable items, such as connections, split into a free list and a used list. Acquire moves
 * a matching free item to the used list or builds a new one, and Release and TryRelease move it
 * back. TryDispose drops an item from both lists and disposes it, and Clean trims free items above
 * a limit. syncLock guards the lists, and acquireLock is always taken before syncLock in Acquire
 * and Clean, so the two locks are never taken in opposite order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuavoZa.Communication.Bumblebee.Network.Http.Helpers
{
    public class InMemoryCache<T> : ICache<T>
    {
        /// <summary>
        /// Items available to Acquire. Clean removes items from the front of this list, so the
        /// items released earliest go first.
        /// </summary>
        private List<T> freeItems = new List<T>();
        private List<T> usedItems = new List<T>();
        private object syncLock = new object();
        private object acquireLock = new object();
        private AutoResetEvent allReleasedEvent = new AutoResetEvent(false);

        public int TotalItems
        {
            get
            {
                // Monitor locks are re-entrant, so FreeItems and UsedItems can take syncLock again
                // inside this lock, and the sum comes from one consistent moment.
                lock (syncLock)
                {
                    return FreeItems + UsedItems;
                }
            }
        }

        public int FreeItems
        {
            get
            {
                lock (syncLock)
                {
                    return freeItems.Count;
                }
            }
        }

        public int UsedItems
        {
            get 
            {
                lock (syncLock)
                {
                    return usedItems.Count;
                }
            }
        }

        /// <summary>
        /// Method needs to be thread safe
        /// </summary>
        public T Acquire(Func<T, bool> comparer, Func<T> constructor)
        {
            T item;
            lock (acquireLock)
            {
                lock (syncLock)
                {                    
                    if (this.freeItems.Count > 0)
                    {
                        item = this.freeItems.FirstOrDefault(x => comparer(x));
                        if (item != null)
                        {
                            this.freeItems.Remove(item);
                            this.usedItems.Add(item);
                            return item;
                        }
                    }
                }
            }
            // The constructor runs outside both locks, so a slow construction does not block other
            // threads. Two threads that both find no match can each build a new item.
            item = constructor();
            lock (acquireLock)
            {
                lock (syncLock)
                {
                    // A newly built item goes straight to the used list and only becomes free
                    // after Release.
                    this.usedItems.Add(item);
                }
            }
            return item;
        }

        public bool InUse(T item)
        {
            lock (syncLock)
            {
                return usedItems.Contains(item);
            }
        }

        /// <summary>
        /// Moves the item to the free list without checking that it was in use; TryRelease adds
        /// that check.
        /// </summary>
        public void Release(T item)
        {
            lock (syncLock)
            {
                this.usedItems.Remove(item);
                this.freeItems.Add(item);
            }
        }

        public void TryRelease(T item)
        {
            lock (syncLock)
            {
                if (InUse(item))
                {
                    Release(item);
                }
            }
        }

        /// <summary>
        /// Removes the item from whichever list holds it, and disposes it if it is IDisposable,
        /// even when it was in neither list.
        /// </summary>
        public void TryDispose(T item)
        {
            lock (syncLock)
            {
                if (usedItems.Contains(item))
                {
                    usedItems.Remove(item);
                }
                if (freeItems.Contains(item))
                {
                    freeItems.Remove(item);
                }
                if (item is IDisposable)
                {
                    (item as IDisposable).Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes free items until the total is down to maxItems or no free item is left; used
        /// items are never touched. For example, 3 free and 4 used items with maxItems 5 give a
        /// total of 7, so min(3, 7 - 5) = 2 free items are disposed.
        /// </summary>
        public void Clean(int maxItems, bool waitForRelease)
        {                       
            lock (acquireLock)
            {
                lock (syncLock)
                {
                    var totalItems = TotalItems;
                    if (totalItems <= maxItems)
                    {
                        return;
                    }
                    
                    if (FreeItems == 0)
                    {
                        return;
                    }
                
                    var nrOfItemsToTryDispose = Math.Min(FreeItems, TotalItems - maxItems);
                    while (nrOfItemsToTryDispose-- > 0)
                    {
                        var itemToRelease = freeItems.First();
                        TryDispose(itemToRelease);
                    }
                }
                // With waitForRelease, it polls every 100 ms until no item is in use, then trims
                // again. acquireLock stays held the whole time, so Acquire calls block meanwhile,
                // while Release, which needs only syncLock, still gets through.
                if (waitForRelease)
                {
                    while (true)
                    {
                        lock (syncLock)
                        {
                            if (UsedItems == 0)
                            {
                                break;
                            }
                        }
                        Thread.Sleep(100);
                    }
                    Clean(maxItems, false);
                }
            }
        }      
    }
}
