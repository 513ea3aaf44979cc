// Stand-in for the launcher's setup program: it installs nothing, it only says that it was
// started and with which arguments.
using System;
using System.Windows.Forms;

namespace QuavoZa.StandInSetup
{
    public static class Setup
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var text = "The QuavoZa setup stand-in was started (" + string.Join(" ", args) + ").";
            Console.WriteLine(text);
            MessageBox.Show(text, "QuavoZa setup");
        }
    }
}
