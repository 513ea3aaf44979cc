using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuavoZa.Startup.Bumblebee.UI.Pages;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// The launcher's main window. It hosts one page at a time, either filling the window or below
    /// the logotype.
    /// </summary>
    public class LauncherWindow : BaseForm
    {
        private Action activationCallback;
        private PictureBox pictureLogotype;
        private Panel panelContent;

        public LauncherWindow()
        {
            InitializeComponent();
            // Only the first activation counts; later ones just bring the window back. Without a
            // window manager X never activates the window, so its first showing counts as well.
            EventHandler activate = (s, e) =>
            {
                var callback = activationCallback;
                activationCallback = null;
                if (callback != null)
                {
                    callback();
                }
            };
            Activated += activate;
            Shown += activate;
        }

        /// <summary>
        /// The callback runs once, the first time the window is activated.
        /// </summary>
        public void RegisterActivationCallback(Action callback)
        {
            activationCallback = callback;
        }

        public void ShowContent(Control page, LauncherPageFormatEnum format)
        {
            ClearContent();
            pictureLogotype.Visible = format == LauncherPageFormatEnum.WithLogotype;
            panelContent.Top = pictureLogotype.Visible ? pictureLogotype.Bottom : 0;
            panelContent.Height = ClientSize.Height - panelContent.Top;
            page.Dock = DockStyle.Fill;
            panelContent.Controls.Add(page);
            page.Focus();
        }

        public void ShowProgress(string caption, IEnumerable<string> phrases)
        {
            var page = new ProgressPage();
            ShowContent(page, LauncherPageFormatEnum.WithLogotype);
            page.Init(caption, phrases);
        }

        /// <summary>
        /// Removes and disposes the page shown now; a progress page is stopped first.
        /// </summary>
        public void ClearContent()
        {
            AcceptButton = null;
            var pages = new Control[panelContent.Controls.Count];
            panelContent.Controls.CopyTo(pages, 0);
            panelContent.Controls.Clear();
            foreach (var page in pages)
            {
                (page as ProgressPage)?.Stop();
                page.Dispose();
            }
        }

        /// <summary>
        /// A page's accept button is a control that no window holds; Enter clicks it here, as
        /// Mono's Form would try to focus it first and fail.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter && AcceptButton is Control button && button.Parent == null)
            {
                AcceptButton.PerformClick();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void InitializeComponent()
        {
            this.pictureLogotype = new PictureBox();
            this.panelContent = new Panel();
            this.SuspendLayout();
            // 
            // pictureLogotype
            // 
            this.pictureLogotype.Image = QuavoZa.Startup.Properties.Resources.QuavoZa32;
            this.pictureLogotype.Location = new Point(30, 20);
            this.pictureLogotype.Name = "pictureLogotype";
            this.pictureLogotype.Size = new Size(32, 32);
            this.pictureLogotype.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // panelContent
            // 
            this.panelContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelContent.Location = new Point(0, 60);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new Size(850, 580);
            // 
            // LauncherWindow
            // 
            this.ClientSize = new Size(850, 640);
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.pictureLogotype);
            this.MinimizeBox = true;
            this.Name = "LauncherWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
