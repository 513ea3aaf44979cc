using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// A list view in the launcher's colours.
    /// </summary>
    public class LauncherListView : ListView
    {
        public LauncherListView()
        {
            BackColor = UIConstants.BackgroundColor;
            ForeColor = UIConstants.TextColor;
            Font = UIConstants.TextFont;
            BorderStyle = BorderStyle.FixedSingle;
        }
    }
}
