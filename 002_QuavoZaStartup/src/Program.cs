using System;
using System.Windows.Forms;
using QuavoZa.Startup.Bumblebee.DesktopProcess;

namespace QuavoZa.Startup
{
    /// <summary>
    /// The launcher's start. Holding Shift while it starts opens the start parameters editor.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            DesktopStartupService.StartQuavoZa(args, Application.Exit, (Control.ModifierKeys & Keys.Shift) == Keys.Shift);
            Application.Run();
        }
    }
}
