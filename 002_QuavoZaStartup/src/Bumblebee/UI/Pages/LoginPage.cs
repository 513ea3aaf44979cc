/*
 * Runs a two-step sign-in: the user first enters a username, and the page then either starts an
 * SSO login or switches the same area to a password box. The button click, the Enter-driven Commit
 * and TryCommit all share the _ssoUser flag and the visibility of txtPassword to tell which step
 * is active. Init must run before anything else, because it wires the handlers and starts a
 * background wait for launcher metadata. Once that metadata arrives, fixed emulator credentials
 * are applied and the feed browser is loaded. A successful login stores the advanced-options
 * choice and then calls the commit callback.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Async;
using QuavoZa.Communication.Bumblebee.Wide;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
	public class LoginPage : BasePage, ILauncherPage
	{
		/// <summary>
		/// Upper bound on the metadata polling loop; after it the page simply stays without feed or
		/// fixed credentials.
		/// </summary>
		private static readonly TimeSpan WAIT_FOR_METADATA_TIMEOUT = TimeSpan.FromSeconds(15);

		private IOpenWideUserService _openWideService;
		private Action _commit;
		private ILoginPageParameters _parameters;
		/// <summary>
		/// Set only when the SSO lookup succeeds; from then on Commit and TryCommit take the SSO
		/// path instead of asking for a password.
		/// </summary>
		private bool _ssoUser = false;
		private Uri _wideUrl;
		/// <summary>
		/// Kept in a field so NextStep can unsubscribe exactly this handler when the button
		/// switches to signing in.
		/// </summary>
		private EventHandler _nextStepClick;

		private IContainer components;
		private CheckBox chkAdvancedOptions;
		private LinkLabel linkForgotPassword;
		private TextBox txtPassword;
		private TextBox txtUsername;
		private Label lblPassword;
		private Label lblUsername;
		private WebBrowser browserFeed;
		private LauncherButton buttonSignIn;
		private Label lblLoggingIn;
		private Label lblEmail;

		public LoginPage()
		{
			InitializeComponent();
		}

		public void Init(StartupParameters parameters, Action commit, Action cancel, IOtherActionsCallback otherActions)
		{
			Init(new LoginPageSsoParameters(parameters, otherActions), commit, cancel);
			// The SSO settings are process-wide and filled only on the first call, so later calls
			// with other parameters leave them unchanged. A blank SsoClientId, for example, falls
			// back to DEFAULT_SSO_CLIENT_ID.
			if (SsoState.StaticSsoState == null)
			{
				SsoState.StaticSsoState = new SsoState()
				{
					ClientId = string.IsNullOrEmpty(parameters.SsoClientId) ? SsoState.DEFAULT_SSO_CLIENT_ID : parameters.SsoClientId,
					RedirectUri = string.IsNullOrEmpty(parameters.SsoRedirectUri) ? SsoState.DEFAULT_SSO_REDIRECT_URI : new Uri(parameters.SsoRedirectUri),
					ResourceId = string.IsNullOrEmpty(parameters.SsoResourceId) ? SsoState.DEFAULT_SSO_RESOURCE_ID : parameters.SsoResourceId
				};
			}
		}

		public void Init(ILoginPageParameters parameters, Action commit, Action cancel)
		{
			// Only SSO-capable parameters supply the lookup service; otherwise _openWideService
			// stays null and IsSsoUser always answers false.
			if (parameters is ILoginPageSSOParameters pp)
			{
				_openWideService = pp.OpenWideUserService;
				_wideUrl = pp.WideUrl;
			}

			LabelHelper.SetTextAndStyle(lblUsername, "{<Username>}¤", LabelHelper.LabelStyleEnum.Text);
			LabelHelper.SetTextAndStyle(linkForgotPassword, "Forgot your {<password>}?¤");
			LabelHelper.SetTextAndStyle(lblLoggingIn, "Sign in¤", LabelHelper.LabelStyleEnum.Header1);
			LabelHelper.SetControlFontAndColor(txtPassword);
			LabelHelper.SetControlFontAndColor(txtUsername);
			chkAdvancedOptions.Text = StartupTranslator.GetText("Sign in with advanced options¤");
			LabelHelper.SetControlFontAndColor(chkAdvancedOptions);

			linkForgotPassword.Click += (s, e) => parameters.ForgotPassword(txtUsername.Text);

			_commit = commit;
			_parameters = parameters;
			SetUsernameBox(parameters);
			// A preset password is loaded now but stays hidden until the password step.
			txtPassword.Text = parameters.Password;
			txtPassword.Visible = false;
			chkAdvancedOptions.Visible = parameters.EnableAdvancedOptions;
			chkAdvancedOptions.Checked = parameters.ShowAdvancedOptions;
			buttonSignIn.Caption = StartupTranslator.GetText("NEXT¤");
			buttonSignIn.TextAlignment = HorizontalAlignment.Center;
			_nextStepClick = (s, e) => NextStep();
			buttonSignIn.Click += _nextStepClick;

			this.ActiveControl = txtUsername;
			// Metadata may still be loading, so it is awaited in the background rather than read
			// here.
			WaitForLauncherMetaData();
		}

		private void NextStep()
		{
			var user = txtUsername.Text.Trim();
			if (user.Length == 0)
			{
				_parameters.Message(new WideResponseMessage { Text = StartupTranslator.GetText("No {<username>}? It is probably your e-mail address.¤") });
				return;
			}

			// This calls the lookup service synchronously on every username submission.
			if (IsSsoUser(user))
			{
				_ssoUser = true;
				TryCommit();
				return;
			}

			// From here on the page is in the password step: the username is shown read-only and
			// the button is rewired to TryCommit.
			lblLoggingIn.Height = lblEmail.Height;
			LabelHelper.SetTextAndStyle(lblEmail, txtUsername.Text, LabelHelper.LabelStyleEnum.Text);
			LabelHelper.SetTextAndStyle(lblLoggingIn, "Signing in as¤", LabelHelper.LabelStyleEnum.Text);
			lblLoggingIn.Visible = true;
			lblEmail.Visible = true;
			LabelHelper.SetTextAndStyle(lblUsername, "{<Password>}¤", LabelHelper.LabelStyleEnum.Text);
			buttonSignIn.Caption = StartupTranslator.GetText("SIGN IN¤");
			buttonSignIn.Click -= _nextStepClick;
			buttonSignIn.Click += (s, e) => TryCommit();

			txtUsername.Visible = false;
			// The password box takes over the username box's position.
			txtPassword.Top = txtUsername.Top;
			txtPassword.Visible = true;
			txtPassword.Focus();
			this.ActiveControl = txtPassword;
		}

		private bool IsSsoUser(string user)
		{
			// Only a successful lookup means SSO. Any failed result, or parameters without the SSO
			// lookup, fall through to password sign-in.
			if (_openWideService == null)
			{
				return false;
			}
			var result = _openWideService.IsUserSso(user);
			return result.Success;
		}

		private void WaitForLauncherMetaData()
		{
			MainThreadCallbackBackgroundAction<bool>.Execute(
			() =>
			{
				// Polls every 10 ms until metadata appears, the page is disposed or 15 seconds
				// pass; the result value itself is ignored.
				var giveUpTime = DateTime.Now.Add(WAIT_FOR_METADATA_TIMEOUT);
				while (giveUpTime > DateTime.Now && _parameters.LauncherMetaData == null && !IsDisposed)
				{
					Thread.Sleep(10);
				}
				return true;
			},
			_ =>
			{
				// Rechecked because the loop may have ended by timeout or disposal.
				if (!IsDisposed && _parameters.LauncherMetaData != null)
				{
					// Fixed emulator credentials lock the fields so they cannot be edited.
					if (!string.IsNullOrWhiteSpace(_parameters.LauncherMetaData.FixedPasswordForLocalEmulator))
					{
						txtPassword.Text = _parameters.LauncherMetaData.FixedPasswordForLocalEmulator;
						txtPassword.Enabled = false;
						linkForgotPassword.Visible = false;
					}

					if (!string.IsNullOrWhiteSpace(_parameters.LauncherMetaData.FixedUsernameForLocalEmulator))
					{
						txtUsername.Text = _parameters.LauncherMetaData.FixedUsernameForLocalEmulator;
						txtUsername.Enabled = false;
					}

					browserFeed.Url = new Uri(_parameters.LauncherMetaData.FeedUrl, UriKind.Absolute);
					browserFeed.Navigating += (s, e) =>
					{
						// Every navigation is cancelled, so the feed never leaves its page. Only
						// absolute http or https links that are not res links go to Process.Start;
						// if that throws, a message box shows the URL and the error.
						e.Cancel = true;
						if (e.Url != null && e.Url.Scheme != "res" && IsWebLink(e.Url))
						{
							var navigateTo = e.Url.ToString();
							try
							{
								System.Diagnostics.Process.Start(e.Url.ToString());
							}
							catch (Exception ex)
							{
								MessageBox.Show(this, StartupTranslator.GetText("Cannot {<navigate>} to:¤could not follow a link to an internet url") + " " + navigateTo + Environment.NewLine + Environment.NewLine + ex.Message, StartupTranslator.GetText("{<Error>}¤"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					};
				}
			},
			_ => { },
			() => { });
		}

		private static bool IsWebLink(Uri url)
		{
			return url.IsAbsoluteUri
				&& (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps);
		}
		
		public void Commit()
		{
			// Enter in the password step, or after SSO was chosen, signs in; in the username step
			// it advances instead.
			if (_ssoUser || txtPassword.Visible)
				TryCommit();
			else
			{
				NextStep();
				if (!_ssoUser)
					this.ActiveControl = txtPassword;
			}
		}
		
		private void TryCommit()
		{
			var username = txtUsername.Text.Trim();
			if (username.Length == 0)
			{
				_parameters.Message(new WideResponseMessage { Text = StartupTranslator.GetText("No {<username>}? It is probably your e-mail address.¤") });
				return;
			}

			try
			{

				if (_ssoUser)
				{
					// SSO failures report their own messages through the callback, so a false
					// success just stops here.
					var (ssoLoginResult, ssoSessionId, ssoSuccess) = SSOHelper.DoSsoLogin(username, _wideUrl, (ssoMsg) => _parameters.Message(new WideResponseMessage
					{
						Text = StartupTranslator.GetText(ssoMsg)
					}));
					if (!ssoSuccess)
						return;

					if (_parameters is ILoginPageSSOParameters pp)
						pp.TryLoginSso(ssoLoginResult, ssoSessionId);
				}
				else
				{
					var pw = txtPassword.Text;
					if (pw.Length == 0)
					{
						_parameters.Message(new WideResponseMessage { Text = StartupTranslator.GetText("You forgot to enter your {<password>}! Cannot remember it? Try the \"Forgot your {<password>}?\" link.¤") });
						return;
					}
					// The wait cursor is set on the parent and reset on every exit path below.
					Parent.Cursor = Cursors.WaitCursor;
					var tryLoginResult = _parameters.TryLogin(username, pw);
					if (!tryLoginResult.Success)
					{
						Parent.Cursor = Cursors.Default;
						_parameters.Message(tryLoginResult.Result);
						return;
					}
				}
			}
			catch (Exception ex)
			{

				// Only the first inner exception is examined. An ADAL "authentication_canceled"
				// inside an AggregateException is treated as the user closing the prompt, so no
				// message is shown.
				if (ex is AggregateException ag)
				{
					ex = ag.InnerException;
					if (ex is AdalServiceException adalEx &&  adalEx.ErrorCode == "authentication_canceled")
					{
						// eat user cancel exceptions quietely.
						Parent.Cursor = Cursors.Default;
						return;
					}
				}

				_parameters.Message(new WideResponseMessage { Text = StartupTranslator.GetText("External authentication provider reported an error: [ARG1]¤", ex.Message) });
				Parent.Cursor = Cursors.Default;
				return;
			}

			Parent.Cursor = Cursors.Default;
			// Saved before committing so the next step sees the checkbox choice.
			_parameters.ShowAdvancedOptions = chkAdvancedOptions.Checked;
			_commit();
		}

		private void SetUsernameBox(ILoginPageParameters parameters)
		{
			var usernames = new List<string>();

			// The explicit username comes first, so it wins over the defaults as the prefilled
			// text.
			if (!string.IsNullOrWhiteSpace(parameters.Username))
			{
				usernames.Add(parameters.Username);
			}

			if (parameters.DefaultUserNames != null)
			{
				usernames.AddRange(parameters.DefaultUserNames.ToArray());
			}

			if (usernames.Any())
			{
				txtUsername.Text = usernames.First();
			}

			var distinct = usernames.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
			txtUsername.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			txtUsername.AutoCompleteSource = AutoCompleteSource.CustomSource;
			txtUsername.AutoCompleteCustomSource.AddRange(distinct);
		}

		public LauncherPageFormatEnum PageFormat
		{
			get
			{
				return LauncherPageFormatEnum.WithLogotype;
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
			this.buttonSignIn = new LauncherButton();
			this.chkAdvancedOptions = new System.Windows.Forms.CheckBox();
			this.linkForgotPassword = new System.Windows.Forms.LinkLabel();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.browserFeed = new System.Windows.Forms.WebBrowser();
			this.lblLoggingIn = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonSignIn
			// 
			this.buttonSignIn.Caption = "Continue";
			this.buttonSignIn.Checked = false;
			this.buttonSignIn.Description = null;
			this.buttonSignIn.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonSignIn.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonSignIn.Location = new System.Drawing.Point(593, 255);
			this.buttonSignIn.Name = "buttonSignIn";
			this.buttonSignIn.Size = new System.Drawing.Size(229, 38);
			this.buttonSignIn.TabIndex = 3;
			this.buttonSignIn.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// chkAdvancedOptions
			// 
			this.chkAdvancedOptions.AutoSize = true;
			this.chkAdvancedOptions.ForeColor = System.Drawing.Color.Gray;
			this.chkAdvancedOptions.Location = new System.Drawing.Point(593, 195);
			this.chkAdvancedOptions.Name = "chkAdvancedOptions";
			this.chkAdvancedOptions.Size = new System.Drawing.Size(183, 17);
			this.chkAdvancedOptions.TabIndex = 2;
			this.chkAdvancedOptions.Text = "Sign in with advanced options";
			this.chkAdvancedOptions.UseVisualStyleBackColor = true;
			// 
			// linkForgotPassword
			// 
			this.linkForgotPassword.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(135)))), ((int)(((byte)(184)))), ((int)(((byte)(38)))));
			this.linkForgotPassword.Location = new System.Drawing.Point(590, 338);
			this.linkForgotPassword.Name = "linkForgotPassword";
			this.linkForgotPassword.Size = new System.Drawing.Size(232, 39);
			this.linkForgotPassword.TabIndex = 4;
			this.linkForgotPassword.TabStop = true;
			this.linkForgotPassword.Text = "Forgot your password?";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(593, 54);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(229, 22);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.UseSystemPasswordChar = true;
			this.txtPassword.Visible = false;
			// 
			// txtUsername
			// 
			this.txtUsername.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.txtUsername.Location = new System.Drawing.Point(593, 156);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(229, 22);
			this.txtUsername.TabIndex = 0;
			// 
			// lblPassword
			// 
			this.lblPassword.BackColor = System.Drawing.Color.Transparent;
			this.lblPassword.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPassword.ForeColor = System.Drawing.Color.Gray;
			this.lblPassword.Location = new System.Drawing.Point(590, 30);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(109, 21);
			this.lblPassword.TabIndex = 21;
			this.lblPassword.Text = "Password";
			this.lblPassword.Visible = false;
			// 
			// lblUsername
			// 
			this.lblUsername.BackColor = System.Drawing.Color.Transparent;
			this.lblUsername.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblUsername.ForeColor = System.Drawing.Color.Gray;
			this.lblUsername.Location = new System.Drawing.Point(590, 138);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(114, 20);
			this.lblUsername.TabIndex = 20;
			this.lblUsername.Text = "username";
			// 
			// browserFeed
			// 
			this.browserFeed.Dock = System.Windows.Forms.DockStyle.Left;
			this.browserFeed.Location = new System.Drawing.Point(0, 0);
			this.browserFeed.MinimumSize = new System.Drawing.Size(20, 23);
			this.browserFeed.Name = "browserFeed";
			this.browserFeed.ScriptErrorsSuppressed = true;
			this.browserFeed.Size = new System.Drawing.Size(556, 387);
			this.browserFeed.TabIndex = 17;
			this.browserFeed.TabStop = false;
			// 
			// lblLoggingIn
			// 
			this.lblLoggingIn.BackColor = System.Drawing.Color.Transparent;
			this.lblLoggingIn.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLoggingIn.ForeColor = System.Drawing.Color.Gray;
			this.lblLoggingIn.Location = new System.Drawing.Point(590, 79);
			this.lblLoggingIn.Name = "lblLoggingIn";
			this.lblLoggingIn.Size = new System.Drawing.Size(114, 40);
			this.lblLoggingIn.TabIndex = 22;
			this.lblLoggingIn.Text = "logging in as";
			// 
			// lblEmail
			// 
			this.lblEmail.BackColor = System.Drawing.Color.Transparent;
			this.lblEmail.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblEmail.ForeColor = System.Drawing.Color.Gray;
			this.lblEmail.Location = new System.Drawing.Point(590, 99);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(232, 20);
			this.lblEmail.TabIndex = 23;
			this.lblEmail.Text = "logging in as";
			this.lblEmail.Visible = false;
			// 
			// LoginPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.lblEmail);
			this.Controls.Add(this.lblLoggingIn);
			this.Controls.Add(this.buttonSignIn);
			this.Controls.Add(this.chkAdvancedOptions);
			this.Controls.Add(this.linkForgotPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.txtUsername);
			this.Controls.Add(this.browserFeed);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.lblUsername);
			this.Name = "LoginPage";
			this.Size = new System.Drawing.Size(858, 387);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
