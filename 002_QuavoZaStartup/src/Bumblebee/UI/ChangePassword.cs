using System.Drawing;
using System.Windows.Forms;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Startup.Bumblebee.UI.Pages;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// Sets a new password for one user through IWideUserService.SetPassword; the new password is
    /// typed twice.
    /// </summary>
    public class ChangePassword : BaseForm
    {
        private bool _ownPassword;
        private StartupParameters _parameters;
        private string _username;
        private IWideUserService _userService;
        private IOtherActionsCallback _otherActions;

        /// <summary>
        /// With ownPassword the launcher's own user changes password, so the launcher signs in
        /// with the new one from then on.
        /// </summary>
        public ChangePassword(bool ownPassword, StartupParameters parameters, string username, IWideUserService userService, IOtherActionsCallback otherActions)
        {
            InitializeComponent();
            _ownPassword = ownPassword;
            _parameters = parameters;
            _username = username;
            _userService = userService;
            _otherActions = otherActions;

            LabelHelper.SetTextAndStyle(lblCaption, "Set {<password>}¤", LabelHelper.LabelStyleEnum.Header1);
            LabelHelper.SetControlFontAndColor(lblUsername);
            lblUsername.Text = username;
            LabelHelper.SetTextAndStyle(lblPassword, "New {<password>}¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetTextAndStyle(lblConfirm, "Repeat the new {<password>}¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetControlFontAndColor(txtPassword);
            LabelHelper.SetControlFontAndColor(txtConfirm);
            cmdOk.Caption = StartupTranslator.GetText("Set {<password>}¤").ToUpper();
            cmdOk.TextAlignment = HorizontalAlignment.Center;
            cmdCancel.Caption = StartupTranslator.GetText("{<Close>}¤").ToUpper();
            cmdCancel.TextAlignment = HorizontalAlignment.Center;
            AcceptButton = cmdOk;
            CancelButton = cmdCancel;
            cmdOk.Click += (s, e) => SetPassword();
            cmdCancel.Click += (s, e) => Close();
        }

        /// <summary>
        /// Stays false when the window is closed or the server refuses the password.
        /// </summary>
        public bool WasChanged { get; private set; }

        private void SetPassword()
        {
            // This is checked before the match test, so two empty boxes are not taken as a match.
            if (txtPassword.Text.Length == 0)
            {
                _otherActions.Message(new WideResponseMessage { Text = StartupTranslator.GetText("You forgot to enter the new {<password>}!¤") });
                return;
            }
            if (txtPassword.Text != txtConfirm.Text)
            {
                _otherActions.Message(new WideResponseMessage { Text = StartupTranslator.GetText("The two {<passwords>} are not the same. Try again!¤") });
                return;
            }

            // The server call runs on the UI thread, so the window does not respond until it
            // returns.
            Cursor = Cursors.WaitCursor;
            var result = _userService.SetPassword(_username, txtPassword.Text, _parameters.Language);
            Cursor = Cursors.Default;
            // The server's text is shown on success and on failure, but only when it has text.
            if (result.Result != null && !string.IsNullOrEmpty(result.Result.Text))
            {
                _otherActions.Message(result.Result);
            }
            if (result.Success)
            {
                if (_ownPassword)
                {
                    // Only the launcher's own user gets the new password stored, so later sign-ins
                    // use it. A password set for another user is not kept.
                    _parameters.Password = txtPassword.Text;
                }
                WasChanged = true;
                // On failure the window stays open so the user can try again.
                Close();
            }
        }

        private Label lblCaption;
        private Label lblUsername;
        private Label lblPassword;
        private Label lblConfirm;
        private TextBox txtPassword;
        private TextBox txtConfirm;
        private LauncherButton cmdOk;
        private LauncherButton cmdCancel;

        private void InitializeComponent()
        {
            this.lblCaption = new Label();
            this.lblUsername = new Label();
            this.lblPassword = new Label();
            this.lblConfirm = new Label();
            this.txtPassword = new TextBox();
            this.txtConfirm = new TextBox();
            this.cmdOk = new LauncherButton();
            this.cmdCancel = new LauncherButton();
            this.SuspendLayout();
            this.lblCaption.Location = new Point(40, 20);
            this.lblCaption.Size = new Size(400, 40);
            this.lblUsername.Location = new Point(40, 62);
            this.lblUsername.Size = new Size(400, 20);
            this.lblPassword.Location = new Point(40, 92);
            this.lblPassword.Size = new Size(400, 20);
            this.txtPassword.Location = new Point(40, 114);
            this.txtPassword.Size = new Size(300, 23);
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TabIndex = 0;
            this.lblConfirm.Location = new Point(40, 146);
            this.lblConfirm.Size = new Size(400, 20);
            this.txtConfirm.Location = new Point(40, 168);
            this.txtConfirm.Size = new Size(300, 23);
            this.txtConfirm.UseSystemPasswordChar = true;
            this.txtConfirm.TabIndex = 1;
            this.cmdOk.Location = new Point(150, 220);
            this.cmdOk.Size = new Size(150, 38);
            this.cmdOk.TabIndex = 2;
            this.cmdCancel.Location = new Point(310, 220);
            this.cmdCancel.Size = new Size(135, 38);
            this.cmdCancel.TabIndex = 3;
            this.ClientSize = new Size(480, 280);
            this.Controls.AddRange(new Control[] { lblCaption, lblUsername, lblPassword, txtPassword, lblConfirm, txtConfirm, cmdOk, cmdCancel });
            this.Name = "ChangePassword";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
