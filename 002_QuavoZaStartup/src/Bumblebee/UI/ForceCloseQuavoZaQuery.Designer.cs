namespace QuavoZa.Startup.Bumblebee.UI
{
    partial class ForceCloseQuavoZaQuery
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblText = new System.Windows.Forms.Label();
            this.chkKillProcesses = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new System.Drawing.Point(61, 44);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(377, 39);
            this.lblHeader.TabIndex = 36;
            this.lblHeader.Text = "label1";
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(61, 82);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(377, 72);
            this.lblText.TabIndex = 37;
            this.lblText.Text = "label2";
            // 
            // chkKillProcesses
            // 
            this.chkKillProcesses.AutoSize = true;
            this.chkKillProcesses.Location = new System.Drawing.Point(64, 174);
            this.chkKillProcesses.Name = "chkKillProcesses";
            this.chkKillProcesses.Size = new System.Drawing.Size(80, 19);
            this.chkKillProcesses.TabIndex = 38;
            this.chkKillProcesses.Text = "checkBox1";
            this.chkKillProcesses.UseVisualStyleBackColor = true;
            // 
            // ForceCloseQuavoZaQuery
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(490, 291);
            this.Controls.Add(this.chkKillProcesses);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblHeader);
            this.Name = "ForceCloseQuavoZaQuery";
            this.Text = "";
            this.Controls.SetChildIndex(this.lblHeader, 0);
            this.Controls.SetChildIndex(this.lblText, 0);
            this.Controls.SetChildIndex(this.chkKillProcesses, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Label lblText;
        private System.Windows.Forms.CheckBox chkKillProcesses;
    }
}
