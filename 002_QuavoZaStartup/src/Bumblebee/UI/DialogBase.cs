using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// A small launcher dialog with its own button in the lower right corner; Init gives the
    /// button its caption and action.
    /// </summary>
    public class DialogBase : BaseForm
    {
        private LauncherButton buttonOk;

        public DialogBase()
        {
            buttonOk = new LauncherButton();
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOk.Size = new Size(135, 38);
            buttonOk.Location = new Point(ClientSize.Width - buttonOk.Width - 20, ClientSize.Height - buttonOk.Height - 20);
            buttonOk.TextAlignment = HorizontalAlignment.Center;
            Controls.Add(buttonOk);
            AcceptButton = buttonOk;
        }

        protected void Init(string buttonCaption, Action onOk)
        {
            buttonOk.Caption = StartupTranslator.GetText(buttonCaption).ToUpper();
            buttonOk.Click += (s, e) => onOk();
        }
    }
}
