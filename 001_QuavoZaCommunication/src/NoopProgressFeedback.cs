using System;
namespace QuavoZa.Communication
{
  /// <summary>
  /// Progress feedback that ignores all progress reports
  /// </summary>
  public class NoopProgressFeedback:IProgressFeedback
  {
    #region IProgressFeedback Members

    /// <summary>
    /// Discards the string, so this can be passed wherever a progress target is required but no
    /// output is wanted.
    /// </summary>
    public void FeedbackProgress(string s)
    {
      // nothing at all
    }

    #endregion
  }
}
