using System;

namespace QuavoZa.Communication
{
  /// <summary>
  /// Former performance collector, kept for compatibility. All methods do nothing.
  /// <para>Use class 'DebugLog' instead.</para>
  /// </summary>
  [Obsolete]
  public static class PerformanceCollector
  {
    /// <summary>
    /// Does nothing.
    /// </summary>
    public static void Init(string notused1, string notused2, bool notused3, DateTime notused4) {
    }


    /// <summary>
    /// Does nothing.
    /// </summary>
    public static void UnInit(bool notused)
    {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <returns>Always Guid.Empty</returns>
    public static Guid Enter() {
      // Every Enter overload returns Guid.Empty, so callers cannot tell one entry point from
      // another.
      return Guid.Empty;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <returns>Always Guid.Empty</returns>
    public static Guid Enter(EntryTypeEnum notused) {
      return Guid.Empty;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <returns>Always Guid.Empty</returns>
    public static Guid Enter(params object[] notused) {
      // The params overload accepts any arguments, including none, and ignores them.
      return Guid.Empty;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public static void InsertMark(string notused) {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="notused">The enter key from corrospoding Enter function</param>
    public static void Exit(Guid notused) {
    }

    /// <summary>
    /// Describes the type of enter for a performance log point
    /// </summary>
    public enum EntryTypeEnum {
      /// <summary>
      /// Used to log methodcalls (method call - method return)
      /// </summary>
      Method = 0,
      /// <summary>
      /// Used to log threadlocks (enter thread lock - exit thread lock)
      /// </summary>
      ThreadLock = 1,
      /// <summary>
      /// Used to log backend communication (backend send - backend return)
      /// </summary>
      DatabaseCall = 2
    }
  }
}
