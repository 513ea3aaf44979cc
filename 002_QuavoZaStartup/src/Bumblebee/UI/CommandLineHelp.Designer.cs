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
            this.label1 = new System.Windows.Forms.Label();
            this.launcherButton1 = new LauncherButton();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 15);
            this.label1.TabIndex = 0;
            // 
            // launcherButton1
            // 
            this.launcherButton1.Caption = null;
            this.launcherButton1.Checked = false;
            this.launcherButton1.Description = null;
            this.launcherButton1.DialogResult = System.Windows.Forms.DialogResult.None;
            this.launcherButton1.Location = new System.Drawing.Point(687, 483);
            this.launcherButton1.Name = "launcherButton1";
            this.launcherButton1.Size = new System.Drawing.Size(135, 33);
            this.launcherButton1.TabIndex = 1;
            this.launcherButton1.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // textBox1
            // 
            this.textBox1.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new System.Drawing.Point(12, 72);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(810, 405);
            this.textBox1.TabIndex = 2;
            // 
            // CommandLineHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 15F);
            this.ClientSize = new System.Drawing.Size(834, 541);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.launcherButton1);
            this.Controls.Add(this.label1);
            this.MaximumSize = new System.Drawing.Size(850, 579);
            this.MinimumSize = new System.Drawing.Size(850, 579);
            this.Name = "CommandLineHelp";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private LauncherButton launcherButton1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label1;
    }
}
