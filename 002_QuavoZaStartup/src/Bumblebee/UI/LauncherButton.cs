/*
 * Draws a flat, custom-painted button and implements IButtonControl, so a form can use it as its
 * accept or cancel button. Its look depends on isPressed, lastHotState, isChecked and the
 * control's focus. Every paint and every state change calls updateText, which picks a colour set
 * from UIConstants and draws the background, caption, description and checked bar through
 * CreateGraphics. Mouse and key handlers only set the pressed flag. The base control raises Click
 * for mouse clicks, and OnKeyUp or PerformClick raise it for keys.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public class LauncherButton : Control, IButtonControl
    {



        public LauncherButton()
        {

            // UserPaint leaves all drawing to this class; ResizeRedraw repaints on every resize,
            // so the background fill covers the new size.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawing happens in updateText with its own Graphics rather than e.Graphics, so
            // repaints and state changes share one routine.
            updateText();
        }
        private void updateText()
        {
            // Reuses the last hover state, so callers that change only press, focus or a property
            // keep the hover colour.
            updateText(lastHotState);
        }
        bool lastHotState;
        private void updateText(bool hot)
        {
            // Setters and handlers can run after disposal, and CreateGraphics on a disposed
            // control would throw.
            if (IsDisposed)
                return;
            lastHotState = hot;

            ButtonColors buttonColors;

            // Precedence is pressed, then hot, then focused, then cold, so a hovered button held
            // down shows the pressed colours.
            if (isPressed)
                buttonColors = UIConstants.ButtonPressed;
            else if (hot)
                buttonColors = UIConstants.ButtonHot;
            else if (Focused)
                buttonColors = UIConstants.ButtonFocus;
            else
                buttonColors = UIConstants.ButtonCold;

            using (var g = CreateGraphics())
            using (var textBrush = new SolidBrush(buttonColors.Text))
            {
                var headerFont = UIConstants.ButtonHeaderTextFont;
                using (var background = new SolidBrush(buttonColors.Background))
                    g.FillRectangle(background, 0, 0, this.Width, this.Height);
                // With no caption the description starts at 7. With a caption it starts below it:
                // a caption 20 px tall at headerLineY 7 puts the description at 30.
                var y = 7f;
                if (!string.IsNullOrWhiteSpace(caption))
                {
                    var sizeText = g.MeasureString(caption, headerFont);
                    var headerLineY = 8f;
                    if (!string.IsNullOrWhiteSpace(description))
                    {
                        headerLineY = 7f;
                    }
                    y = headerLineY + sizeText.Height + 3f;
                    switch (TextAlignment)
                    {
                        case HorizontalAlignment.Center:
                            // Centred: a caption 45 px wide on a 135 px button starts at x = 45.
                            g.DrawString(caption, headerFont, textBrush, (Width - sizeText.Width) / 2f, headerLineY);
                            break;
                        case HorizontalAlignment.Left:
                            g.DrawString(caption, headerFont, textBrush, 10f, headerLineY);
                            break;
                        case HorizontalAlignment.Right:
                            g.DrawString(caption, headerFont, textBrush, Width - sizeText.Width - 10f, headerLineY);
                            break;
                    }

                }
                var font = UIConstants.TextFont;
                if (!string.IsNullOrWhiteSpace(description))
                {
                    // The rectangle keeps 10 px margins on both sides and wraps the description
                    // into the remaining height.
                    g.DrawString(description, font, textBrush, new RectangleF(10f, y, Width - 20f, this.Height - y));
                }

                // A 5 px bar on the left edge marks the checked state.
                if (isChecked)
                {
                    using (var bar = new SolidBrush(buttonColors.CheckedStateBar))
                        g.FillRectangle(bar, 0, 0, 5, this.Height);
                }
            }

        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set
            {
                // Redraws only when the value actually changes.
                if (caption != value)
                {
                    caption = value;
                    updateText();
                }
            }
        }

        private bool IsPressKey(Keys key)
        {
            // Space and Return count as pressing the button.
            return key == Keys.Space || key == Keys.Return || key == Keys.Return;

        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Focused && IsPressKey(e.KeyCode))
            {
                isPressed = true;
                updateText();
            }
            base.OnKeyDown(e);

        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (isPressed)
            {
                isPressed = false;
                updateText();
            }

            // The pressed look clears on any key release. Click is raised only for a press key
            // while focused, and only if the event is not already handled.
            if (Focused && IsPressKey(e.KeyCode) && !e.Handled)
            {
                e.Handled = true;
                base.OnClick(new EventArgs());
            }
            base.OnKeyUp(e);
        }

        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    updateText();
                }
            }
        }

        private bool isChecked;
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    updateText();
                }
            }
        }


        /// <summary>
        /// Plain auto-property: setting it does not redraw, so it shows only at the next paint or
        /// state change. That is why callers set it before Caption.
        /// </summary>
        public HorizontalAlignment TextAlignment { get; set; }
        private bool isPressed;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isPressed = true;
                updateText();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isPressed = false;
                updateText();
            }
            base.OnMouseUp(e);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Clears the pressed look once the click completes.
            isPressed = false;
            updateText();
            base.OnMouseClick(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            updateText(true);
            base.OnMouseEnter(e);
        }
        protected override void OnGotFocus(EventArgs e)
        {
            updateText();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            updateText();
            base.OnLostFocus(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control cancels the pressed look and drops the hover colour.
            isPressed = false;
            updateText(false);
            base.OnMouseLeave(e);
        }


        /// <summary>
        /// Stored for IButtonControl; nothing in this class reads it.
        /// </summary>
        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// Empty: being the default button has no visual effect here.
        /// </summary>
        public void NotifyDefault(bool value)
        {
        }

        public void PerformClick()
        {
            // Raises Click, the same path a form's AcceptButton or CancelButton takes on Enter or
            // Escape.
            base.OnClick(new EventArgs());
        }
    }
}
