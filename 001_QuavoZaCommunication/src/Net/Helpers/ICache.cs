using System;

namespace QuavoZa.Communication.Net.Helpers
{
  /// <summary>
  /// Pool of reusable items; Acquire reuses a free item the comparer accepts, otherwise the
  /// constructor creates one.
  /// </summary>
  public interface ICache<T>
  {
    /// <summary>
    /// Slight volatility over time.
    /// </summary>
    Int32 TotalItems { get; }

    /// <summary>
    /// Slight volatility over time.
    /// </summary>
    Int32 FreeItems { get; }

    /// <summary>
    /// Slight volatility over time.
    /// </summary>
    Int32 UsedItems { get; }

    /// <summary>
    /// Can either grab a free one or construct a new one.
    /// </summary>
    T Acquire(Func<T, Boolean> comparer, Func<T> constructor);

    /// <summary>
    /// The item must be in the pool, otherwise it will be added.
    /// </summary>
    void Release(T item);

    /// <summary>
    /// If The item is in the pool it will be released, otherwise it will be added to the pool.
    /// </summary>
    void TryRelease(T item);

    /// <summary>
    /// If The item is in the pool it will be disposed, otherwise nothing will happen.
    /// </summary>
    void TryDispose(T item);

    /// <summary>
    /// Trims the pool towards maxItems; waitForRelease decides whether items still in use are
    /// waited for or skipped.
    /// </summary>
    void Clean(Int32 maxItems, Boolean waitForRelease);

    /// <summary>
    /// True only while the item has been acquired and not yet released.
    /// </summary>
    bool InUse(T item);
  }
}
