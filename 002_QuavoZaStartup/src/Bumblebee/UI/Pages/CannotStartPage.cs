/*
 * Builds a page that shows a header caption, a reason the launcher cannot start, and one exit
 * button whose click runs the exit action given to Init. The launcher-facing Init overload reads
 * the reason from StartupParameters.CannotStartReason and ignores the commit action and the other
 * callbacks. Init must run before the button is clicked or Commit is called, because Commit
 * invokes the stored action directly.
 */
using System;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    /// <summary>
    /// Tells the user why QuavoZa cannot start, with one exit button.
    /// </summary>
    public class CannotStartPage : BasePage, ILauncherPage
    {
        /// <summary>
        /// Set by Init and null until then, so calling Commit before Init throws a
        /// NullReferenceException.
        /// </summary>
        private Action _exit;

        public CannotStartPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call once per instance: the Click handler is added on each call.
        /// </summary>
        public void Init(string message, Action onExit)
        {
            _exit = onExit;
            LabelHelper.SetTextAndStyle(lblCaption, "QuavoZa cannot start¤", LabelHelper.LabelStyleEnum.Header1);
            // The message comes translated already, so it is set as it is.
            LabelHelper.SetControlFontAndColor(lblText);
            lblText.Text = message;
            // The caption is translated first and then upper-cased, so the button shows the
            // translated word in capitals.
            buttonExit.Caption = StartupTranslator.GetText("{<Exit>}¤").ToUpper();
            buttonExit.TextAlignment = HorizontalAlignment.Center;
            buttonExit.Click += (s, e) => Commit();
        }

        public void Init(StartupParameters parameters, Action commit, Action cancel, IOtherActionsCallback otherActions)
        {
            // The cancel action, not commit, becomes the exit action, so committing this page runs
            // the launcher's cancel path.
            Init(parameters.CannotStartReason, cancel);
        }

        public void Commit()
        {
            _exit();
        }

        public LauncherPageFormatEnum PageFormat
        {
            get { return LauncherPageFormatEnum.WithLogotype; }
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Label lblText;
        private LauncherButton buttonExit;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblText = new System.Windows.Forms.Label();
            this.buttonExit = new LauncherButton();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Location = new System.Drawing.Point(93, 23);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(726, 40);
            this.lblCaption.TabIndex = 1;
            this.lblCaption.Text = "label1";
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(93, 63);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(726, 120);
            this.lblText.TabIndex = 2;
            this.lblText.Text = "label2";
            // 
            // buttonExit
            // 
            this.buttonExit.Caption = "Exit";
            this.buttonExit.Checked = false;
            this.buttonExit.Description = null;
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonExit.Location = new System.Drawing.Point(667, 316);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(135, 38);
            this.buttonExit.TabIndex = 3;
            // 
            // CannotStartPage
            // 
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblCaption);
            this.Name = "CannotStartPage";
            this.Size = new System.Drawing.Size(850, 393);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
