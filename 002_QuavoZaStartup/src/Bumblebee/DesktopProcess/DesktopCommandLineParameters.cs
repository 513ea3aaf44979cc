/*
 * Holds the desktop launcher's start settings plus four command line switches, each tagged with
 * its flag, name, help text and example. Instances are seeded from another IStartupParameters and
 * then overwritten by parsed arguments.
 */
using QuavoZa.Startup.Bumblebee.CommandLineStuff;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QuavoZa.Startup.Bumblebee.DesktopProcess
{
  public class DesktopCommandLineParameters : StartupParameters
  {
    #region Constructors

    public DesktopCommandLineParameters()
      : base()
    {
    }

    /// <summary>
    /// Copies values by property name through reflection: for each public property of the source's
    /// runtime type, the same-named property here is set only when it has a setter, so get-only
    /// ones are skipped.
    /// </summary>
    public DesktopCommandLineParameters(IStartupParameters initialValues)
      : base()
    {
      foreach (System.Reflection.PropertyInfo pi in initialValues.GetType().GetProperties())
      {
        System.Reflection.PropertyInfo pi2 = typeof(DesktopCommandLineParameters).GetProperty(pi.Name);
        if (pi2.CanWrite)
        {
          pi2.SetValue(this, pi.GetValue(initialValues, null), null);
        }
      }
    }

    #endregion

    #region Properties

    [CommandLine("?", "help", "Show this page", new string[] { "-?" })]
    public bool Help { get; set; }

    [CommandLine("ssc", "ShowStartCommandLine", "Prompt a message containing the full startup command line", new string[] { "-ssc" })]
    public bool ShowStartCommandLine { get; set; }

    [CommandLine("ig", "IgnoreUnknownParameters", "Ignore unknown command line parameters (and forward them).", new string[] { "-ig" })]
    public bool IgnoreUnknownCommandLineParameters { get; set; }

    [CommandLine("lc", "LogConfigPath", "Path to an alternative configuration file for Log4Net", new string[] { "-lc \"c:\\temp\\log4net_debug.config\"" })]
    public string LogConfigPath { get; set; }

    #endregion

  }
}
