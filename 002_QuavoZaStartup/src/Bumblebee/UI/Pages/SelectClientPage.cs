/*
 * Launcher page that lists the entry point's startup clients as buttons, pre-checks the default,
 * and stores the chosen id in the shared StartupParameters before calling the commit action.
 */
using QuavoZa.Startup.Bumblebee.UI;
using System;
using System.Linq;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
  public class SelectClientPage : SelectBase, ILauncherPage
  {
    public SelectClientPage()
    {
    }

    private IOtherActionsCallback _otherActions;
    private Action _commit;
    private StartupParameters _parameters;

    public void Init(StartupParameters parameters, Action commit, Action cancel, IOtherActionsCallback otherActions)
    {
      _otherActions = otherActions;
      _commit = commit;
      _parameters = parameters;

      // A client button sets ClientId and commits at once; PROCEED commits with whatever ClientId
      // holds. The default is matched ignoring case.
      SetItems("How do you want to start?¤",
        "PROCEED¤",
        parameters.EntryPoint.GetStartupClients().Select(x => new LauncherButtonData()
        {
          Caption = x.Text,
          Description = x.Description,
          ID = x.Id,
          IsChecked = x.Id.Equals(parameters.DefaultClientId, StringComparison.OrdinalIgnoreCase)
        }), delegate(LauncherButtonData x)
      {
        parameters.ClientId = x.ID;
        Commit();
      },
  delegate() { Commit(); }
  );
    }

    public void Commit()
    {
      // A blank selection falls back to DefaultClientId; if that is blank too, a message is shown
      // and the commit action is not run.
      if (string.IsNullOrWhiteSpace(_parameters.ClientId))
      {
        _parameters.ClientId = _parameters.DefaultClientId;
      }
      if (string.IsNullOrWhiteSpace(_parameters.ClientId))
      {
        _otherActions.Message(new QuavoZa.Communication.Bumblebee.Wide.WideResponseMessage() { Text = StartupTranslator.GetText("You did not select any client, did you?¤") });
        return;
      }
      _commit();
    }

    public LauncherPageFormatEnum PageFormat
    {
      get { return LauncherPageFormatEnum.WithLogotype; }
    }
  }
}
