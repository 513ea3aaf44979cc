/*
 * Lays out LauncherButton controls in a grid of equal-width columns, filling each row left to
 * right before moving down. Callers pass the top and col cursors by ref and reuse them, so each
 * call places its button in the next cell. Both public methods go through one private builder that
 * takes the height and column count.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    public static class ButtonPanelHelper
    {
        private const int BUTTON_MARGIN = 8;
        private const int BUTTON_HEIGHT = 80;
        private const int BUTTON_CAPTION_ONLY_HEIGHT = 38;

        /// <summary>
        /// Buttons with a description use the taller height and a fixed three columns.
        /// </summary>
        public static LauncherButton CreateButton(string caption, string description, bool isChecked, Action clickAction, ref int top, ref int col, Control container)
        {
            return CreateButton(caption, description, isChecked, clickAction, ref top, ref col, container, BUTTON_HEIGHT, 3);
        }

        public static LauncherButton CreateCaptionOnlyButton(string caption, bool isChecked, Action clickAction, ref int top, ref int col, Control container, int columns)
        {
            return CreateButton(caption, string.Empty, isChecked, clickAction, ref top, ref col, container, BUTTON_CAPTION_ONLY_HEIGHT, columns);
        }

        private static LauncherButton CreateButton(string caption, string description, bool isChecked, Action clickAction, ref int top, ref int col, Control container, int height, int columns)
        {
            // Integer division, for example a container width of 858 with 3 columns gives 850 / 3
            // - 10 = 273, so column 2 starts at x = 2 * 281 = 562.
            int width = (container.Width - BUTTON_MARGIN) / columns - 10;

            LauncherButton button = new LauncherButton();
            button.Caption = caption;
            button.Description = description;
            button.Checked = isChecked;
            button.Bounds = new Rectangle(col * (width + BUTTON_MARGIN), top, width, height);
            button.Click += (s, e) =>
            {
                clickAction();
            };

            // After the last column, col wraps to 0 and top moves down by this button's height
            // plus the margin. A row that mixes heights therefore advances by the height of its
            // last button only.
            if (col < columns - 1)
            {
                col++;
            }
            else
            {
                col = 0;
                top += (height + BUTTON_MARGIN);
            }

            return button;
        }
    }
}
