using System;
namespace QuavoZa.Communication
{
  /// <summary>
  /// Makes it possible to call IFeedback with a possibly null input reference
  /// </summary>
  public static class FeedbackHandler
  {
    /// <summary>
    /// Safely makes a progress report using the input possibly null feedback
    /// </summary>
    /// <param name="f">IProgressFeedback implementation</param>
    /// <param name="s">String to give as progress</param>
    public static void SetProgress(IProgressFeedback f, string s)
    {
      // A null target makes this a no-op.
      if (f != null) f.FeedbackProgress(s);
    }

    /// <summary>
    /// Safely makes a progress report using the input possibly null feedback
    /// </summary>
    /// <param name="f">IFeedback implementation</param>
    /// <param name="s">String to give as progress</param>
    public static void SetProgress(IFeedback f, string s)
    {
      if (f != null) f.FeedbackProgress(s);
    }

    /// <summary>
    /// Safely asks a question ising the input possibly null feedback
    /// </summary>
    /// <param name="f">IFeedback implementation</param>
    /// <param name="s">The question to ask</param>
    /// <returns>The answer</returns>
    public static FeedbackAnswerEnum AskQuestion(IFeedback f, string s)
    {
      // With no feedback target the answer is always Cancel, so a missing handler never counts as
      // approval.
      if (f == null) return FeedbackAnswerEnum.Cancel;
      return f.FeedbackQuestion(s);
    }
  }
}
