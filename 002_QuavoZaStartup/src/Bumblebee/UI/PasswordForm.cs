/*
 * Asks for a password in a modal dialog. GetPassword creates the form, wires it through Init,
 * shows it over the owner, and returns (true, text) only when the sign-in button set
 * DialogResult.OK; any other close returns (false, ""). The form is disposed before GetPassword
 * returns.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public class PasswordForm : Form
    {
        private IContainer components;
        private Label lblPassword;
        private TextBox txtPassword;
        private LauncherButton buttonSignIn;

        public string Password { get; set; }

        public PasswordForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the form is shown, because the constructor alone leaves the button
        /// without a click handler and the Enter key unassigned.
        /// </summary>
        private void Init()
        {
            this.AcceptButton = buttonSignIn;
            LabelHelper.SetTextAndStyle(lblPassword, "{<Password>}¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetControlFontAndColor(txtPassword);
            buttonSignIn.Caption = StartupTranslator.GetText("SIGN IN¤");
            buttonSignIn.TextAlignment = HorizontalAlignment.Center;
            buttonSignIn.Click += (s, e) => PerformSignIn();
        }

        private void PerformSignIn()
        {
            // The text is copied into Password before closing so the caller can read it after
            // ShowDialog returns.
            Password = txtPassword.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        public static (bool ok, string password) GetPassword(IWin32Window owner)
        {
            using (var form = new PasswordForm())
            {
                form.Init();
                var result = form.ShowDialog(owner);
                if (result == DialogResult.OK)
                {
                    // Password is read inside the using block, while the form is not yet disposed.
                    return (true, form.Password);
                }
                return (false, "");
            }
        }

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
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.buttonSignIn = new QuavoZa.Startup.Bumblebee.UI.LauncherButton();
            this.SuspendLayout();
            // 
            // lblPassword
            // 
            this.lblPassword.BackColor = System.Drawing.Color.Transparent;
            this.lblPassword.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPassword.ForeColor = System.Drawing.Color.Gray;
            this.lblPassword.Location = new System.Drawing.Point(12, 9);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(114, 20);
            this.lblPassword.TabIndex = 21;
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(12, 32);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(321, 20);
            this.txtPassword.TabIndex = 22;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // buttonSignIn
            // 
            this.buttonSignIn.Caption = "Continue";
            this.buttonSignIn.Checked = false;
            this.buttonSignIn.Description = null;
            this.buttonSignIn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonSignIn.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSignIn.Location = new System.Drawing.Point(12, 58);
            this.buttonSignIn.Name = "buttonSignIn";
            this.buttonSignIn.Size = new System.Drawing.Size(321, 38);
            this.buttonSignIn.TabIndex = 23;
            this.buttonSignIn.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // PasswordForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(345, 124);
            this.Controls.Add(this.buttonSignIn);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "PasswordForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "QuavoZa";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
