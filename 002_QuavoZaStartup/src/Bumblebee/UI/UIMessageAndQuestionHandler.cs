/*
 * Shows text in message boxes titled with the launcher's form text: messages get an OK button and
 * an information icon, and questions get Yes and No buttons.
 */
using System.Windows.Forms;
using QuavoZa.Communication;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// Shows messages and yes/no questions to the desktop user in message boxes.
    /// </summary>
    public class UIMessageAndQuestionHandler : IMessageQuestionFeedback
    {
        public void FeedbackMessage(string s)
        {
            MessageBox.Show(s, UIConstants.FORM_TEXT, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public FeedbackAnswerEnum FeedbackQuestion(string s)
        {
            switch (MessageBox.Show(s, UIConstants.FORM_TEXT, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    return FeedbackAnswerEnum.Yes;
                case DialogResult.No:
                    return FeedbackAnswerEnum.No;
                // Callers that test only for Yes, as ForgotPassword does, treat this result as a
                // refusal.
                default:
                    return FeedbackAnswerEnum.Cancel;
            }
        }
    }
}
