/*
 * Runs the desktop start sequence: load disk defaults, overlay the command line arguments,
 * optionally let the user edit them, then hand a ProcessItem, the parameters and a socket client
 * to the shared StartupService. Every path that stops early calls exitCallback, and any exception
 * is shown through the UI exception handler before exiting.
 */
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Logging;
using QuavoZa.Startup.Bumblebee.CommandLineStuff;
using QuavoZa.Startup.Bumblebee.Disk;
using QuavoZa.Startup.Bumblebee.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.DesktopProcess
{
  public static class DesktopStartupService
  {
    /// <summary>
    /// Unescapes the base directory's URI path, so %20 becomes a space, and passes it to
    /// GetDirectoryName; for a path ending in a separator, that drops only the trailing separator.
    /// </summary>
    internal static string GetBasePath()
    {
      UriBuilder uri = new UriBuilder(AppDomain.CurrentDomain.BaseDirectory);
      return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
    }

    public static void StartQuavoZa(string[] commandLineArguments, Action exitCallback, bool showParameterEditor)
    {



      var _messageFeedback = new UIMessageAndQuestionHandler();
      UIExceptionHandler _exceptionFeedback = new UIExceptionHandler(_messageFeedback);
      try
      {
        IStartupParameters defaults = DefaultParameterService.GetDefaultParameters(FolderService.Current);
        DesktopCommandLineParameters parameters = new DesktopCommandLineParameters(defaults);
        KeyValuePair<string,string>[] unknownCommandLineParameters;
        // Arguments override the disk defaults already copied in; keys that match no tagged
        // property come back in unknownCommandLineParameters.
        CommandLineParser.ParseAndSet<DesktopCommandLineParameters>(parameters, commandLineArguments, out unknownCommandLineParameters);
        // Help is checked first, so -? shows help even when other arguments are unknown.
        if (parameters.Help)
        {
          CommandLineHelp.ShowCommandLineHelp<DesktopCommandLineParameters>(null);
          exitCallback();
          return;
        }
        else if (!parameters.IgnoreUnknownCommandLineParameters && unknownCommandLineParameters.Any())
        {
          // Only the first unknown key is reported; with -ig set, none are rejected and all are
          // forwarded through Options below.
          _messageFeedback.FeedbackMessage(StartupTranslator.GetText("Unknown {<command line parameter>}:¤") + " " + unknownCommandLineParameters.First().Key);
          exitCallback();
          return;
        }

        if (showParameterEditor)
        {
          EditStartParametersWindow editparams = new EditStartParametersWindow(parameters);
          editparams.TopMost = true;
          editparams.ShowDialog();
          editparams.TopMost = false;
          editparams.Dispose();
          if (editparams.WasCanceled)
          {
            exitCallback();
            return;
          }
        }

        // LogConfigPath no longer configures logging; a set value is only written to the debug
        // log.
        if (!string.IsNullOrEmpty(parameters.LogConfigPath))
        {
          var tmp = QuavoZa.Communication.Logging.QuavoZaLogManager.GetLogger(typeof(DesktopStartupService));
          tmp.Debug(FormattableStringFactory.Create("Initializing log4net in QuavoZa.Startup using a command line file reference {0} is no longer supported.", parameters.LogConfigPath));
        };
        parameters.Options = unknownCommandLineParameters;
        ProcessItem _process = new ProcessItem(_messageFeedback, UIProgressHandler.FeedbackObject, _exceptionFeedback, parameters.ShowStartCommandLine);
        var client = new BinarySocketClient();
        StartupService.StartQuavoZa(_process, parameters, client);

      }
      catch (Exception exception)
      {
        // Any failure during startup, including parsing, is reported to the user, and then the
        // process ends as after every other start that goes no further.
        _exceptionFeedback.ExceptionFeedback(exception, "Start QuavoZa");
        exitCallback();
      }

    }
  }
}
