/*
 * Builds a selection page with a header caption, a scrolling panel of item buttons and a proceed
 * button. After construction, SetItems sets the caption, gives the proceed button a translated
 * upper-case label, wires its click to the commit callback and adds one button per data item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    public class SelectBase : BasePage
    {
        private System.ComponentModel.IContainer components = null;

        private Label lblCaption;
        private LauncherButton buttonProceed;
        private Panel buttonPanel;

        public SelectBase() : base()
        {
            InitializeComponent();
        }

        public void SetItems(string caption, string buttonText, IEnumerable<LauncherButtonData> data, Action<LauncherButtonData> itemClickAction, Action commitButtonClick)
        {
            LabelHelper.SetTextAndStyle(this.lblCaption, caption, LabelHelper.LabelStyleEnum.Header1);

            this.buttonProceed.Caption = StartupTranslator.GetText(buttonText).ToUpper();
            this.buttonProceed.TextAlignment = HorizontalAlignment.Center;
            this.buttonProceed.Click += (s, e) => commitButtonClick();

            // Both coordinates start at the panel origin, and CreateButton advances them by ref so
            // that each button is placed after the previous one.
            int nextX = 0;
            int nextY = 0;
            var buttons = new List<Control>();

            // Descending order on a bool puts checked items first, so a checked "B" comes before
            // an unchecked "A", and items with equal state are ordered by caption.
            foreach (var item in data.OrderByDescending(x => x.IsChecked).ThenBy(x => x.Caption))
            {
                // Because foreach gives each iteration its own item, every button passes its own
                // data to itemClickAction.
                buttons.Add(ButtonPanelHelper.CreateButton(item.Caption, item.Description, item.IsChecked, () => itemClickAction(item), ref nextX, ref nextY, this.buttonPanel));
            }

            this.buttonPanel.Controls.AddRange(buttons.ToArray());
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
            this.lblCaption = new System.Windows.Forms.Label();
            this.buttonProceed = new QuavoZa.Startup.Bumblebee.UI.LauncherButton();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Location = new System.Drawing.Point(19, 10);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(581, 34);
            this.lblCaption.TabIndex = 33;
            this.lblCaption.Text = "caption";
            // 
            // buttonProceed
            // 
            this.buttonProceed.Checked = false;
            this.buttonProceed.Description = null;
            this.buttonProceed.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonProceed.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonProceed.Location = new System.Drawing.Point(667, 316);
            this.buttonProceed.Name = "buttonProceed";
            this.buttonProceed.Size = new System.Drawing.Size(135, 38);
            this.buttonProceed.TabIndex = 32;
            this.buttonProceed.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // buttonPanel
            // 
            this.buttonPanel.AutoScroll = true;
            this.buttonPanel.Location = new System.Drawing.Point(23, 47);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(796, 263);
            this.buttonPanel.TabIndex = 31;
            // 
            // SelectBase
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.buttonProceed);
            this.Controls.Add(this.buttonPanel);
            this.Name = "SelectBase";
            this.Size = new System.Drawing.Size(849, 362);
            this.ResumeLayout(false);

        }
    }
}
