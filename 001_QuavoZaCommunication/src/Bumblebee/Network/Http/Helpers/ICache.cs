/*
 * Contract for a pool of items counted as free or used. Acquire takes a match predicate and a
 * factory, and Release returns an item.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network.Http.Helpers
{
    public interface ICache<T>
    {
        Int32 TotalItems { get; }
        Int32 FreeItems { get; }
        Int32 UsedItems { get; }
        T Acquire(Func<T, bool> comparer, Func<T> constructor);
        void Release(T item);
        void TryRelease(T item);
        void TryDispose(T item);
        void Clean(int maxItems, bool waitForRelease);
        Boolean InUse(T item);
    }
}
