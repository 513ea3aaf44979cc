/*
 * Builds an error page from an exception: a caption and explanation chosen by the kind of failure,
 * an exit button wired to the caller's callback, and a details box hidden until a checkbox is
 * ticked. A BinaryLinkFailException gets a caption and text picked by its response type. Its
 * details start with its own message, followed by the full text of each inner exception. Any other
 * exception gets a generic caption and text, and the full text of it and of every inner exception.
 * The detail entries are joined into one string with a blank line between them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuavoZa.Communication.Bumblebee.Network;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    public class ExceptionPage : BasePage
    {
        public ExceptionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The button caption is translated first and then upper-cased; commit runs on each click
        /// of the button.
        /// </summary>
        public void Init(Exception ex, Action commit)
        {
            buttonProceed.Caption = StartupTranslator.GetText("{<Exit>}¤").ToUpper();
            buttonProceed.TextAlignment = HorizontalAlignment.Center;
            buttonProceed.Click += (s, e) => commit();

            // Collects one entry per exception in the chain, outermost first, which becomes the
            // content of the details box.
            var list = new List<string>();
            string text;

            // Shared explanations: the busy and timeout cases use the try-again-later wording,
            // while the unavailable and service-exception cases use the no-service wording.
            var tryAgainLaterPhrase = "At least one service required to start QuavoZa is unavailable or too busy to serve you right now. Please try again later, contact QuavoZa support if the problem persists. You can find details about the event below.¤";

            var noServicePhrase = "At least one service required to start QuavoZa is unavailable. Please try again later, contact QuavoZa support if the problem persists. You can find details about the event below.¤";


            if (ex is BinaryLinkFailException x)
            {
                // A response type not listed in this switch leaves both labels at their designer
                // placeholder texts, but the details are still collected below.
                switch (x.BinaryLinkResponse.ResponseType)
                {
                    case BinaryLinkResponseType.ServiceBusy :
                        LabelHelper.SetTextAndStyle(lblCaption, "Service is busy¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, tryAgainLaterPhrase, LabelHelper.LabelStyleEnum.Text);
                        break;

                    case BinaryLinkResponseType.Timeout :
                        LabelHelper.SetTextAndStyle(lblCaption, "Service timeout¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, tryAgainLaterPhrase, LabelHelper.LabelStyleEnum.Text);
                        break;

                    case BinaryLinkResponseType.ConnectionFail:
                        LabelHelper.SetTextAndStyle(lblCaption, "Connection fail¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, "Cannot connect to server. {<Network>} problems?¤", LabelHelper.LabelStyleEnum.Text);
                        break;

                    case BinaryLinkResponseType.ServiceUnavailable:
                        LabelHelper.SetTextAndStyle(lblCaption, "Service is not available¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, noServicePhrase, LabelHelper.LabelStyleEnum.Text);
                        break;

                    case BinaryLinkResponseType.ServiceException:
                        LabelHelper.SetTextAndStyle(lblCaption, "Service threw exception¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, noServicePhrase, LabelHelper.LabelStyleEnum.Text);
                        break;

                    case BinaryLinkResponseType.EncryptionError:
                        LabelHelper.SetTextAndStyle(lblCaption, "Encryption error¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, "There seems to be a problem with the security settings. Please contact QuavoZa support¤", LabelHelper.LabelStyleEnum.Text);
                        break;

                    // An unknown error shows its caption with an empty explanation beneath it.
                    case BinaryLinkResponseType.UnknownError:
                        LabelHelper.SetTextAndStyle(lblCaption, "Service returned an unknown error¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, string.Empty, LabelHelper.LabelStyleEnum.Text);
                        break;

                    case BinaryLinkResponseType.AuthenticationFail:
                        LabelHelper.SetTextAndStyle(lblCaption, "Authentication failure¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, "QuavoZa could not confirm your identity.¤", LabelHelper.LabelStyleEnum.Text);
                        break;

                    // Offline is the only case whose explanation comes from the response itself,
                    // its error message, instead of a fixed text.
                    case BinaryLinkResponseType.ServiceOffline:
                        LabelHelper.SetTextAndStyle(lblCaption, "Service offline¤", LabelHelper.LabelStyleEnum.Header1);
                        LabelHelper.SetTextAndStyle(lblText, x.BinaryLinkResponse.ErrorMessage, LabelHelper.LabelStyleEnum.Text);
                        break;
                }

                // The outer link failure contributes only its Message, without type or stack
                // trace; each inner exception then adds its full ToString text. Example: a link
                // failure wrapping one inner exception gives two entries, the outer message and
                // the inner exception's full text.
                list.Add(x.Message);
                ex = ex.InnerException;
                while (ex != null)
                {
                    list.Add(ex.ToString());
                    ex = ex.InnerException;
                }
            }
            else
            {
                LabelHelper.SetTextAndStyle(lblCaption, "Whoops... something went wrong.¤", LabelHelper.LabelStyleEnum.Header1);
                LabelHelper.SetTextAndStyle(lblText, "An unexpected error has occurred and QuavoZa cannot start. Please contact support if the problem persists. You can find details about the event below.¤", LabelHelper.LabelStyleEnum.Text);

                // Walks from the outer exception inward, adding each one's ToString text. A null
                // exception fails the type test above and lands here, so it leaves the list empty.
                while (ex != null)
                {
                    list.Add(ex.ToString());
                    ex = ex.InnerException;
                }
            }

            // The checkbox is reset to unchecked and the details box hidden so both start in the
            // same state; the handler then keeps the box's visibility equal to the checkbox state.
            LabelHelper.SetControlFontAndColor(chkShowDetails);

            chkShowDetails.Text = StartupTranslator.GetText("Show details¤");
            chkShowDetails.Checked = false;
            txtDetails.Visible = false;
            chkShowDetails.CheckedChanged += (s, e) => txtDetails.Visible = chkShowDetails.Checked;

            // Two newlines put an empty line between entries; an empty list gives an empty string,
            // so the details box shows nothing.
            text = string.Join(Environment.NewLine + Environment.NewLine, list.ToArray());
            txtDetails.Text = text;
        }

        #region Automatically added by Designer ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Disposes the designer's component container, when one exists, before handing over to the
        /// base class cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionPage));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblText = new System.Windows.Forms.Label();
            this.txtDetails = new System.Windows.Forms.TextBox();
            this.buttonProceed = new QuavoZa.Startup.Bumblebee.UI.LauncherButton();
            this.chkShowDetails = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // chkShowDetails
            // 
            this.chkShowDetails.AutoSize = true;
            this.chkShowDetails.Location = new System.Drawing.Point(96, 105);
            this.chkShowDetails.Name = "chkShowDetails";
            this.chkShowDetails.Size = new System.Drawing.Size(80, 19);
            this.chkShowDetails.TabIndex = 34;
            this.chkShowDetails.Text = "checkBox1";
            this.chkShowDetails.UseVisualStyleBackColor = true;
            // 
            // buttonProceed
            // 
            this.buttonProceed.Caption = "Continue";
            this.buttonProceed.Checked = false;
            this.buttonProceed.Description = null;
            this.buttonProceed.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonProceed.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonProceed.Location = new System.Drawing.Point(667, 316);
            this.buttonProceed.Name = "buttonProceed";
            this.buttonProceed.Size = new System.Drawing.Size(135, 38);
            this.buttonProceed.TabIndex = 33;
            this.buttonProceed.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtDetails
            // 
            this.txtDetails.Font = new System.Drawing.Font("Consolas", 9F);
            this.txtDetails.Location = new System.Drawing.Point(96, 131);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtDetails.Size = new System.Drawing.Size(706, 179);
            this.txtDetails.TabIndex = 3;
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(93, 63);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(726, 39);
            this.lblText.TabIndex = 2;
            this.lblText.Text = "label2";
            // 
            // lblCaption
            // 
            this.lblCaption.Location = new System.Drawing.Point(93, 23);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(726, 40);
            this.lblCaption.TabIndex = 1;
            this.lblCaption.Text = "label1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(23, 20);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // ExceptionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkShowDetails);
            this.Controls.Add(this.buttonProceed);
            this.Controls.Add(this.txtDetails);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.pictureBox1);
            this.Name = "ExceptionPage";
            this.Size = new System.Drawing.Size(850, 393);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Label lblText;
        private System.Windows.Forms.TextBox txtDetails;
        private LauncherButton buttonProceed;
        private System.Windows.Forms.CheckBox chkShowDetails;

        #endregion Automatically added by Designer ////////////////////////////////////////////////////////////////////
    }
}
