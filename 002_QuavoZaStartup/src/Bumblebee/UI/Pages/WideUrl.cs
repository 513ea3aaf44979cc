/*
 * Launcher page where the user keeps the default Wide server URL or types another one. Commit
 * clears QueryWideUrl, writes the chosen URL into the shared parameters and then runs the commit
 * action.
 */
using QuavoZa.Startup.Bumblebee.UI;
using System;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
  public class WideUrl : BasePage, ILauncherPage
  {
    public WideUrl()
    {
      InitializeComponent();

      // Both radio buttons share one handler, so the text box is enabled exactly when the custom
      // option is checked.
      optDefault.CheckedChanged += optDefault_CheckedChanged;
      optCustom.CheckedChanged += optDefault_CheckedChanged;
    }

    private void optDefault_CheckedChanged(object sender, EventArgs e)
    {
      txtUrl.Enabled = optCustom.Checked;
    }

    private IOtherActionsCallback _otherActions;
    private Action _commit;
    private StartupParameters _parameters;

    public void Init(StartupParameters parameters, Action commit, Action cancel, IOtherActionsCallback otherActions)
    {
      _otherActions = otherActions;
      _commit = commit;
      _parameters = parameters;

      Bumblebee.UI.LabelHelper.SetControlFontAndColor(optDefault);
      Bumblebee.UI.LabelHelper.SetControlFontAndColor(optCustom);
      Bumblebee.UI.LabelHelper.SetControlFontAndColor(txtUrl);

      // Translated captions replace the designer texts set in InitializeComponent.
      optDefault.Text = StartupTranslator.GetText("Use default {Wide server} (recommended)¤");
      optCustom.Text = StartupTranslator.GetText("Use another {Wide server}¤") + ":";

      // Checking the default option fires the handler and disables the text box, while the box
      // still shows the current WideUrl for editing.
      optDefault.Checked = true;
      txtUrl.Text = parameters.WideUrl;

      buttonContinue.Caption = StartupTranslator.GetText("CONTINUE¤");
      buttonContinue.TextAlignment = HorizontalAlignment.Center;
      buttonContinue.Click += delegate(object s, EventArgs e) { Commit(); };
    }

    public void Commit()
    {
      _parameters.QueryWideUrl = false;
      if (optDefault.Checked)
      {
        // The default is read from disk again here, so any text typed in the box is ignored when
        // the default option is checked.
        _parameters.WideUrl = QuavoZa.Startup.Bumblebee.Disk.DefaultParameterService.GetDefaultParameters(QuavoZa.Startup.Bumblebee.Disk.FolderService.Current).WideUrl;
      }
      else
      {
        // The custom text is stored exactly as typed.
        _parameters.WideUrl = txtUrl.Text;
      }
      
      _commit();
    }

    public LauncherPageFormatEnum PageFormat
    {
      get { return LauncherPageFormatEnum.WithLogotype; }
    }

    #region Designer

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.RadioButton optDefault;
    private System.Windows.Forms.RadioButton optCustom;
    private System.Windows.Forms.TextBox txtUrl;
    private LauncherButton buttonContinue;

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
      this.optDefault = new System.Windows.Forms.RadioButton();
      this.optCustom = new System.Windows.Forms.RadioButton();
      this.txtUrl = new System.Windows.Forms.TextBox();
      this.buttonContinue = new LauncherButton();
      this.SuspendLayout();
      // 
      // optDefault
      // 
      this.optDefault.AutoSize = true;
      this.optDefault.Location = new System.Drawing.Point(130, 238);
      this.optDefault.Name = "optDefault";
      this.optDefault.Size = new System.Drawing.Size(228, 19);
      this.optDefault.TabIndex = 3;
      this.optDefault.TabStop = true;
      this.optDefault.Text = "Use default Wide server (recommended)";
      this.optDefault.UseVisualStyleBackColor = true;
      // 
      // optCustom
      // 
      this.optCustom.AutoSize = true;
      this.optCustom.Location = new System.Drawing.Point(130, 263);
      this.optCustom.Name = "optCustom";
      this.optCustom.Size = new System.Drawing.Size(150, 19);
      this.optCustom.TabIndex = 4;
      this.optCustom.TabStop = true;
      this.optCustom.Text = "Use another Wide server:";
      this.optCustom.UseVisualStyleBackColor = true;
      // 
      // txtUrl
      // 
      this.txtUrl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.txtUrl.Location = new System.Drawing.Point(154, 288);
      this.txtUrl.Name = "txtUrl";
      this.txtUrl.Size = new System.Drawing.Size(410, 23);
      this.txtUrl.TabIndex = 5;
      // 
      // buttonContinue
      // 
      this.buttonContinue.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.buttonContinue.Caption = "Continue";
      this.buttonContinue.Checked = false;
      this.buttonContinue.Description = null;
      this.buttonContinue.DialogResult = System.Windows.Forms.DialogResult.None;
      this.buttonContinue.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.buttonContinue.Location = new System.Drawing.Point(591, 443);
      this.buttonContinue.Name = "buttonContinue";
      this.buttonContinue.Size = new System.Drawing.Size(135, 38);
      this.buttonContinue.TabIndex = 6;
      this.buttonContinue.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // WideUrl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.buttonContinue);
      this.Controls.Add(this.txtUrl);
      this.Controls.Add(this.optCustom);
      this.Controls.Add(this.optDefault);
      this.Name = "WideUrl";
      this.Size = new System.Drawing.Size(744, 500);
      this.Controls.SetChildIndex(this.optDefault, 0);
      this.Controls.SetChildIndex(this.optCustom, 0);
      this.Controls.SetChildIndex(this.txtUrl, 0);
      this.Controls.SetChildIndex(this.buttonContinue, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
