using System;
namespace QuavoZa.Communication
{
  /// <summary>
  /// Handles feedback
  /// </summary>
  public class Feedback : IFeedback
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="qm">Handles messages and questions</param>
    /// <param name="pf">Handles progress reports</param>
    public Feedback(IMessageQuestionFeedback qm, IProgressFeedback pf)
    {
      // Neither part is checked for null; each one is used only by the members that pass calls to
      // it.
      _messageQuestionFeedback = qm;
      _progressFeedback = pf;
    }
    private IMessageQuestionFeedback _messageQuestionFeedback;
    private IProgressFeedback _progressFeedback;

    #region IFeedback Members

    /// <summary>
    /// Also acts as IMessageQuestionFeedback.FeedbackMessage.
    /// </summary>
    /// <param name="s">The message to give</param>
    public void FeedbackMessage(string s)
    {
      // Passes the call on unchanged; a null question handler would throw here.
      _messageQuestionFeedback.FeedbackMessage(s);
    }

    /// <summary>
    /// Also acts as IMessageQuestionFeedback.FeedbackQuestion.
    /// </summary>
    /// <param name="s">The question</param>
    /// <returns>The anser, either an okay or a cancel</returns>
    public FeedbackAnswerEnum FeedbackQuestion(string s)
    {
      return _messageQuestionFeedback.FeedbackQuestion(s);
    }

    /// <summary>
    /// Also acts as IProgressFeedback.FeedbackProgress.
    /// </summary>
    /// <param name="s">Progress feedback string</param>
    public void FeedbackProgress(string s)
    {
      // Passes the call on unchanged; a null progress handler would throw here.
      _progressFeedback.FeedbackProgress(s);
    }
    #endregion
  }
}
