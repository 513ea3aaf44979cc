/*
 * Base for launcher pages: a white 850x580 control whose AcceptButton forwards a default-button
 * press to the page's own Commit, and does so only when the page implements ILauncherPage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
	public class BasePage : UserControl
	{
		private IContainer components;

		public BasePage()
		{
			InitializeComponent();
			// DialogResult.None keeps an accept press from closing a hosting dialog, so the page
			// alone decides what committing means.
			AcceptButton = new ButtonWrapper(DialogResult.None, () => {
				if (this is ILauncherPage page)
				{
					page.Commit ();
				}
			});
		}
		
		public IButtonControl AcceptButton { get; private set; }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}		

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			BackColor = System.Drawing.Color.White;
			Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			Name = "BasePage";
			Size = new Size(850, 580);
			ResumeLayout(false);
		}

		internal class ButtonWrapper : Control, IButtonControl
		{
			private Action click;

			public ButtonWrapper(DialogResult result, Action clickAction)
			{
				this.DialogResult = result;
				this.click = clickAction;
			}
			
			public DialogResult DialogResult { get; set; }
			public void NotifyDefault(bool value) { }
			/// <summary>
			/// Runs the stored action, with no visibility or enabled checks.
			/// </summary>
			public void PerformClick() {
				this.click.Invoke();
			}
		}
	}
}
