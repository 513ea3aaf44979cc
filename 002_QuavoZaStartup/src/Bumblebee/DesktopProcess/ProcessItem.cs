/*
 * Represents the running desktop process to the startup code: it carries the UI feedback handlers
 * and a fresh client id, and it tracks host suspend and resume through system power events.
 * BeforeStart can show the equivalent command line with the password masked, then logs the launch
 * values and options before startup continues; Exit ends the message loop once.
 */
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Logging;
using QuavoZa.Startup.Bumblebee.Disk;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.DesktopProcess
{
  internal class ProcessItem : QuavoZa.Startup.Bumblebee.IOwnerProcess, QuavoZa.Communication.Bumblebee.IProcess
  {
    #region Construction and Setup



    public ProcessItem(QuavoZa.Communication.IMessageQuestionFeedback messageFeedback, QuavoZa.Communication.IProgressFeedback progressFeedback, QuavoZa.Communication.IExceptionFeedback exceptionFeedback, bool showStartCommandLine)
    {
      // SystemEvents.PowerModeChanged is a static event, so it keeps this instance reachable and
      // HostSuspended updated for as long as the subscription exists.
      SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

      // A new Guid per instance, so each process run gets its own ClientId.
      ClientId = Guid.NewGuid();
      _showStartCommandLine = showStartCommandLine;
      InitMessageFeedback = messageFeedback;
      InitProgressFeedback = progressFeedback;
      InitExceptionFeedback = exceptionFeedback;



    }
    public bool HostSuspended { get; private set; }
    private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
      logTarget.Info(FormattableStringFactory.Create("PowerModeChanged: {0}", e.Mode));
      // PowerModes.StatusChange is only logged; HostSuspended changes on Suspend and Resume alone.
      switch (e.Mode)
      {
        case PowerModes.Resume:
          HostSuspended = false;
          break;

        case PowerModes.Suspend:
          HostSuspended = true;
          break;

      }
    }

    public Guid ClientId { get; private set; }

    public bool AllowDesktopInteraction
    {
      get { return true; }
    }

    public QuavoZa.Communication.IMessageQuestionFeedback InitMessageFeedback { get; private set; }

    public QuavoZa.Communication.IProgressFeedback InitProgressFeedback { get; private set; }

    public QuavoZa.Communication.IExceptionFeedback InitExceptionFeedback { get; private set; }

    private bool _showStartCommandLine;

    public bool BeforeStart(IStartupParameters parameters)
    {
      if (_showStartCommandLine)
      {
        System.IO.FileInfo application = new System.IO.FileInfo(Process.GetCurrentProcess().MainModule.FileName);
        IStartupParameters defaults = Startup.Bumblebee.Disk.DefaultParameterService.GetDefaultParameters(QuavoZa.Startup.Bumblebee.Disk.FolderService.Current);
        StartupParameters changedParameters = new StartupParameters(parameters);
        // string.Empty.Equals(null) is false, so a null password is replaced with the [PASSWORD]
        // placeholder just like a real one; only an empty password is shown as is. Masking the
        // copy leaves the real parameters untouched.
        if (!string.Empty.Equals(changedParameters.Password))
        {
          changedParameters.Password = "[PASSWORD]";
        }
        // The message shows the executable's file name followed by the argument string built from
        // the masked copy and the disk defaults.
        InitMessageFeedback.FeedbackMessage(StartupTranslator.GetText("Use these {<command line arguments>} to start a session with current options¤") + ":" + Environment.NewLine + application.Name + " " + QuavoZa.Startup.Bumblebee.CommandLineStuff.CommandLineParser.GetCommandLineArguments<DesktopCommandLineParameters>(changedParameters, defaults));
      }

      List<string> tmp = new List<string>();
      foreach (System.Reflection.PropertyInfo pi in typeof(ILaunchingValues).GetProperties())
      {
        // Password and Options are left out here; Options are logged one pair at a time below. A
        // null value logs as "Name = " with nothing after it.
        if (pi.Name != "Password" && pi.Name != "Options")
        {
          object value = pi.GetValue(parameters, null);
          tmp.Add(pi.Name + " = " + (value != null ? value.ToString() : null));
        }
      }
      logTarget.Info(FormattableStringFactory.Create("Starting: {0}", string.Join(", ", tmp)));
      if (parameters.Options != null)
      {
        foreach (KeyValuePair<string, string> pair in parameters.Options)
        {
          // A null option value is logged as [NULL].
          logTarget.Info(FormattableStringFactory.Create("Start option: {0} = {1}", pair.Key, pair.Value ?? "[NULL]"));
        }
      }
      // Always returns true; nothing here stops the start.
      return true;
    }

    private bool _exiting;

    public void Exit()
    {
      // Closing the launcher window calls Exit again; Mono's Application.Exit does not guard
      // against that, so only the first call goes on.
      if (_exiting) return;
      _exiting = true;
      logTarget.Info(FormattableStringFactory.Create("Process exit"));
      try
      {
        Application.Exit();
      }
      catch
      {
        // just be silent and let the program loop end
      }
    }


    #endregion

    /// <summary>
    /// One static logger shared by every instance, also used by the power event handler.
    /// </summary>
    static QuavoZa.Communication.Logging.IQuavoZaLogger logTarget = QuavoZa.Communication.Logging.QuavoZaLogManager.GetLogger(typeof(ProcessItem));

  }
}
