/*
 * Shows a pending terms-of-service document and lets the user accept it, either as a short welcome
 * panel with a link that opens the document's web address, or as the full document text in a
 * read-only box. The launcher-facing Init picks the document from the user access entry whose
 * system key matches the selected system. It wraps the commit callback so that accepting first
 * sets the acceptance flag on the parameters. The second Init stores that callback and lays out
 * the controls for the document's view. Commit, reached through the accept button, runs the stored
 * callback, so Init must come before any click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    public class AcceptTermsOfServicePage : BasePage, ILauncherPage
    {
        public AcceptTermsOfServicePage()
        {
            InitializeComponent();
        }

        private Action _commit;

        /// <summary>
        /// First throws InvalidOperationException when no user access entry has a system key equal
        /// to SystemId. The flag is set before commit runs, so whatever commit does already sees
        /// the acceptance recorded on the parameters.
        /// </summary>
        public void Init(StartupParameters parameters, Action commit, Action cancel, IOtherActionsCallback otherActions)
        {
            Init(parameters.UserAccess.First(x => x.System.Key == parameters.SystemId).PendingTermsOfServiceAccept, () =>
            {
                parameters.AcceptTermsOfService = true;
                commit();
            }, cancel);
        }

        public void Init(TermsOfServiceDocument doc, Action commit, Action cancel)
        {
            _commit = commit;

            // The caption comes from the document, upper-cased and centred, replacing the
            // designer's left-aligned placeholder caption.
            buttonAccept.Caption = doc.AcceptPhrase.ToUpper();
            buttonAccept.TextAlignment = HorizontalAlignment.Center;
            buttonAccept.Click += (s, e) => Commit();

            // Only the Link and Text views are handled; any other view value leaves the designer's
            // default visibility and placeholder texts in place.
            switch (doc.View)
            {
                case TermsOfServiceViewEnum.Link:

                    lblLinkCaption.Text = doc.AcceptCaption;
                    LabelHelper.SetTextAndStyle(lblLinkCaption, doc.AcceptCaption, LabelHelper.LabelStyleEnum.Header1);
                    LabelHelper.SetTextAndStyle(linkTermsOfService, "Read the full {Terms of Service} here¤");
                    LabelHelper.SetTextAndStyle(lblSomeNiceText, "Welcome to QuavoZa! QuavoZa is a leading tool for return on operational reliability for manufacturing. This outstanding software is offered as a part of the QuavoZa cloud based services. In order to use this fabulous service, you need to accept the Terms of service. For more information on QuavoZa, please visit www.product.example.¤", LabelHelper.LabelStyleEnum.Text);
                    // Link view shows the welcome panel and hides the full-text box together with
                    // its caption.
                    panelLink.Visible = true;
                    txtDocText.Visible = false;
                    lblDocCaption.Visible = false;
                    linkTermsOfService.Click += (s, e) =>
                    {
                        // The address is opened through the shell only if it parses as an absolute
                        // URI with an http or https scheme; a relative, malformed or other-scheme
                        // address makes the click do nothing.
                        if (Uri.TryCreate(doc.Url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                            System.Diagnostics.Process.Start(uri.AbsoluteUri);
                    };
                    break;

                case TermsOfServiceViewEnum.Text:

                    // Text view hides the welcome panel and shows the whole document in the
                    // read-only, vertically scrolling text box under its own caption.
                    LabelHelper.SetTextAndStyle(lblDocCaption, doc.AcceptCaption, LabelHelper.LabelStyleEnum.Header1);
                    LabelHelper.SetControlFontAndColor(txtDocText);
                    panelLink.Visible = false;
                    txtDocText.Visible = true;
                    lblDocCaption.Visible = true;
                    txtDocText.Text = doc.DocumentText;
                    break;
            }
        }

        /// <summary>
        /// Runs the callback stored by Init; before Init it is null and the call throws
        /// NullReferenceException.
        /// </summary>
        public void Commit()
        {
            _commit();
        }

        /// <summary>
        /// Tells the launcher hosting this page to use the layout that includes the logotype.
        /// </summary>
        public LauncherPageFormatEnum PageFormat => LauncherPageFormatEnum.WithLogotype;

        #region Automatically added by Designer ///////////////////////////////////////////////////////////////////////

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonAccept = new QuavoZa.Startup.Bumblebee.UI.LauncherButton();
            this.lblDocCaption = new System.Windows.Forms.Label();
            this.txtDocText = new System.Windows.Forms.TextBox();
            this.panelLink = new System.Windows.Forms.Panel();
            this.lblSomeNiceText = new System.Windows.Forms.Label();
            this.linkTermsOfService = new System.Windows.Forms.LinkLabel();
            this.lblLinkCaption = new System.Windows.Forms.Label();
            this.panelLink.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonAccept
            // 
            this.buttonAccept.Caption = "Continue";
            this.buttonAccept.Checked = false;
            this.buttonAccept.Description = null;
            this.buttonAccept.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonAccept.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAccept.Location = new System.Drawing.Point(228, 254);
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Size = new System.Drawing.Size(388, 38);
            this.buttonAccept.TabIndex = 30;
            this.buttonAccept.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // lblDocCaption
            // 
            this.lblDocCaption.Location = new System.Drawing.Point(20, 11);
            this.lblDocCaption.Name = "lblDocCaption";
            this.lblDocCaption.Size = new System.Drawing.Size(704, 27);
            this.lblDocCaption.TabIndex = 31;
            this.lblDocCaption.Text = "caption";
            // 
            // txtDocText
            // 
            this.txtDocText.Location = new System.Drawing.Point(25, 41);
            this.txtDocText.Multiline = true;
            this.txtDocText.Name = "txtDocText";
            this.txtDocText.ReadOnly = true;
            this.txtDocText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDocText.Size = new System.Drawing.Size(788, 207);
            this.txtDocText.TabIndex = 32;
            this.txtDocText.WordWrap = false;
            // 
            // panelLink
            // 
            this.panelLink.Controls.Add(this.lblSomeNiceText);
            this.panelLink.Controls.Add(this.linkTermsOfService);
            this.panelLink.Controls.Add(this.lblLinkCaption);
            this.panelLink.Location = new System.Drawing.Point(228, 41);
            this.panelLink.Name = "panelLink";
            this.panelLink.Size = new System.Drawing.Size(388, 191);
            this.panelLink.TabIndex = 33;
            // 
            // lblSomeNiceText
            // 
            this.lblSomeNiceText.Location = new System.Drawing.Point(3, 41);
            this.lblSomeNiceText.Name = "lblSomeNiceText";
            this.lblSomeNiceText.Size = new System.Drawing.Size(382, 110);
            this.lblSomeNiceText.TabIndex = 34;
            this.lblSomeNiceText.Text = "caption";
            // 
            // linkTermsOfService
            // 
            this.linkTermsOfService.Location = new System.Drawing.Point(3, 163);
            this.linkTermsOfService.Name = "linkTermsOfService";
            this.linkTermsOfService.Size = new System.Drawing.Size(179, 15);
            this.linkTermsOfService.TabIndex = 33;
            this.linkTermsOfService.TabStop = true;
            this.linkTermsOfService.Text = "Read the full Terms of Service here";
            // 
            // lblLinkCaption
            // 
            this.lblLinkCaption.Location = new System.Drawing.Point(3, 3);
            this.lblLinkCaption.Name = "lblLinkCaption";
            this.lblLinkCaption.Size = new System.Drawing.Size(382, 32);
            this.lblLinkCaption.TabIndex = 32;
            this.lblLinkCaption.Text = "caption";
            // 
            // AcceptTermsOfServicePage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panelLink);
            this.Controls.Add(this.txtDocText);
            this.Controls.Add(this.lblDocCaption);
            this.Controls.Add(this.buttonAccept);
            this.Name = "AcceptTermsOfServicePage";
            this.Size = new System.Drawing.Size(847, 377);
            this.panelLink.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private LauncherButton buttonAccept;
        private System.Windows.Forms.Label lblDocCaption;
        private System.Windows.Forms.TextBox txtDocText;
        private System.Windows.Forms.Panel panelLink;
        private System.Windows.Forms.Label lblLinkCaption;
        private System.Windows.Forms.LinkLabel linkTermsOfService;
        private System.Windows.Forms.Label lblSomeNiceText;
        #endregion Automatically added by Designer ////////////////////////////////////////////////////////////////////
    }
}
