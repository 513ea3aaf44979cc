namespace QuavoZa.Startup.Bumblebee.UI
{
    partial class CommandLineHelp
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.buttonExit = new LauncherButton();
            this.txtArguments = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Location = new System.Drawing.Point(12, 33);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(0, 15);
            this.lblCaption.TabIndex = 0;
            // 
            // buttonExit
            // 
            this.buttonExit.Caption = null;
            this.buttonExit.Checked = false;
            this.buttonExit.Description = null;
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonExit.Location = new System.Drawing.Point(687, 483);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(135, 33);
            this.buttonExit.TabIndex = 1;
            this.buttonExit.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtArguments
            // 
            this.txtArguments.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtArguments.Location = new System.Drawing.Point(12, 72);
            this.txtArguments.Multiline = true;
            this.txtArguments.Name = "txtArguments";
            this.txtArguments.ReadOnly = true;
            this.txtArguments.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtArguments.Size = new System.Drawing.Size(810, 405);
            this.txtArguments.TabIndex = 2;
            // 
            // CommandLineHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 15F);
            this.ClientSize = new System.Drawing.Size(834, 541);
            this.Controls.Add(this.txtArguments);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.lblCaption);
            this.MaximumSize = new System.Drawing.Size(850, 579);
            this.MinimumSize = new System.Drawing.Size(850, 579);
            this.Name = "CommandLineHelp";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private LauncherButton buttonExit;
        private System.Windows.Forms.TextBox txtArguments;
        private System.Windows.Forms.Label lblCaption;
    }
}
