/*
 * Style values shared by the launcher UI: fonts, brand colours, the four colour sets
 * LauncherButton picks by state, and the window icon. All are static readonly and created once
 * when the class is first used. Every control therefore shares the same Font and Icon objects, and
 * disposing one would break the others.
 */
using System.Drawing;
using QuavoZa.Startup.Properties;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public static class UIConstants
    {

        public const string FORM_TEXT = "QuavoZa";

        public static readonly Font TextFont = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        /// <summary>
        /// The same Font instance as TextFont, not a copy.
        /// </summary>
        public static readonly Font LinkFont = TextFont;
        public static readonly Font Header1Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        public static readonly Font Header2Font = new Font("Segoe UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        public static readonly Font ButtonHeaderTextFont = new Font("Segoe UI", 11.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

        public static readonly Color QuavoZaColor = Color.FromArgb(188, 207, 0);
        public static readonly Color QuavoZaColorLight = Color.FromArgb(222, 231, 128);
        public static readonly Color QuavoZaColorDark = Color.FromArgb(94, 104, 0);
        public static readonly Color LinkColor = QuavoZaColor;
        public static readonly Color BackgroundColor = Color.White;

        public static readonly Color QuavoZaBlack = Color.FromArgb(40, 39, 39);
        public static readonly Color TextColor = QuavoZaBlack;
        public static readonly Color LightGray = Color.FromArgb(235, 238, 241);

        /// <summary>
        /// Cold is the resting state. Hot, focus and pressed differ from it in background and use
        /// black text, and all four share the checked bar colour.
        /// </summary>
        public static readonly ButtonColors ButtonCold = new ButtonColors { Background = BackgroundColor, Text = TextColor, CheckedStateBar = QuavoZaColor };
        public static readonly ButtonColors ButtonHot = new ButtonColors { Background = QuavoZaColorLight, Text = Color.Black, CheckedStateBar = QuavoZaColor };
        public static readonly ButtonColors ButtonFocus = new ButtonColors { Background = LightGray, Text = Color.Black, CheckedStateBar = QuavoZaColor };
        public static readonly ButtonColors ButtonPressed = new ButtonColors { Background = QuavoZaColor, Text = Color.Black, CheckedStateBar = QuavoZaColor };


        /// <summary>
        /// Loaded from the project resources when the class is first used.
        /// </summary>
        public static readonly Icon QuavoZaIcon = QuavoZaProfileResource.QuavoZa2016b;

    }
}
