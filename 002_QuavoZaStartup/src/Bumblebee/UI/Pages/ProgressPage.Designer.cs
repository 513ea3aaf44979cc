namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    partial class ProgressPage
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblProgress = new System.Windows.Forms.Label();
            this.progressLine = new QuavoZa.Startup.Bumblebee.UI.ProgressLine();
            this.SuspendLayout();
            //
            // lblCaption
            //
            this.lblCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCaption.BackColor = System.Drawing.Color.Transparent;
            this.lblCaption.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption.ForeColor = System.Drawing.Color.Gray;
            this.lblCaption.Location = new System.Drawing.Point(3, 81);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(844, 51);
            this.lblCaption.TabIndex = 17;
            this.lblCaption.Text = "(caption)";
            this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // lblProgress
            //
            this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgress.BackColor = System.Drawing.Color.Transparent;
            this.lblProgress.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.lblProgress.ForeColor = System.Drawing.Color.Gray;
            this.lblProgress.Location = new System.Drawing.Point(3, 132);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(844, 67);
            this.lblProgress.TabIndex = 18;
            this.lblProgress.Text = "(current action)";
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // progressLine
            //
            this.progressLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressLine.Location = new System.Drawing.Point(0, 273);
            this.progressLine.Name = "progressLine";
            this.progressLine.Size = new System.Drawing.Size(850, 10);
            this.progressLine.TabIndex = 0;
            //
            // ProgressPage
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.progressLine);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.lblCaption);
            this.Name = "ProgressPage";
            this.Size = new System.Drawing.Size(850, 387);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Label lblProgress;
        private ProgressLine progressLine;
    }
}
