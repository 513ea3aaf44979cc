using System.Drawing;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// The colours a LauncherButton paints with in one state.
    /// </summary>
    public class ButtonColors
    {
        public Color Background { get; set; }
        public Color Text { get; set; }
        public Color CheckedStateBar { get; set; }
    }
}
