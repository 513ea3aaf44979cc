using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// Translates a phrase onto a control and gives it the launcher's font and colour.
    /// </summary>
    public static class LabelHelper
    {
        public enum LabelStyleEnum
        {
            Header1,
            Header2,
            Text
        }

        public static void SetTextAndStyle(Control control, string phrase, LabelStyleEnum style)
        {
            control.Text = StartupTranslator.GetText(phrase);
            control.ForeColor = UIConstants.TextColor;
            switch (style)
            {
                case LabelStyleEnum.Header1:
                    control.Font = UIConstants.Header1Font;
                    break;
                case LabelStyleEnum.Header2:
                    control.Font = UIConstants.Header2Font;
                    break;
                // Text and any style added later get the text font.
                default:
                    control.Font = UIConstants.TextFont;
                    break;
            }
        }

        /// <summary>
        /// For links: the link font and colour.
        /// </summary>
        public static void SetTextAndStyle(Control control, string phrase)
        {
            control.Text = StartupTranslator.GetText(phrase);
            control.Font = UIConstants.LinkFont;
            control.ForeColor = UIConstants.LinkColor;
            // A LinkLabel draws its link with LinkColor rather than ForeColor, so both are set.
            if (control is LinkLabel link)
            {
                link.LinkColor = UIConstants.LinkColor;
            }
        }

        /// <summary>
        /// Leaves Text as it is, for controls whose text is user data or set elsewhere.
        /// </summary>
        public static void SetControlFontAndColor(Control control)
        {
            control.Font = UIConstants.TextFont;
            control.ForeColor = UIConstants.TextColor;
        }
    }
}
