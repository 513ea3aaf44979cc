/*
 * Logs the exception at error level under the given header. It then shows the header, a blank line
 * and the exception's message in an information box; only the message, not the stack trace,
 * reaches the user.
 */
using System;
using QuavoZa.Communication;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// Logs an exception and tells the user about it through the message handler.
    /// </summary>
    public class UIExceptionHandler : IExceptionFeedback
    {
        private static readonly QuavoZa.Communication.Logging.IQuavoZaLogger logTarget = QuavoZa.Communication.Logging.QuavoZaLogManager.GetLogger(typeof(UIExceptionHandler));
        private UIMessageAndQuestionHandler _messageHandler;

        public UIExceptionHandler(UIMessageAndQuestionHandler messageHandler)
        {
            _messageHandler = messageHandler;
        }

        public void ExceptionFeedback(Exception ex, string header)
        {
            logTarget.Error($"{header}", ex);
            _messageHandler.FeedbackMessage(header + ":" + Environment.NewLine + Environment.NewLine + ex.Message);
        }
    }
}
