/*
 * Launcher page that lists the systems from UserAccess as buttons, pre-checks the default, and
 * writes the chosen key into SystemId before calling the commit action.
 */
using QuavoZa.Startup.Bumblebee.UI;
using System;
using System.Linq;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
  public class SelectSystemPage : SelectBase, ILauncherPage
  {
    public SelectSystemPage()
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

      // Each description gets the system key appended in parentheses after two spaces, so
      // description D with key K reads "D  (K)". Clicking a button sets SystemId and commits;
      // PROCEED commits with the current value.
      SetItems("Where do you want to go?¤",
        "PROCEED¤",
        parameters.UserAccess.Select(x => new LauncherButtonData()
        {
          Caption = x.System.Text,
          Description = x.System.Description + "  (" + x.System.Key + ")",
          ID = x.System.Key,
          IsChecked = x.System.Key.Equals(parameters.DefaultSystemId, StringComparison.OrdinalIgnoreCase)
        }), delegate(LauncherButtonData x)
        {
          parameters.SystemId = x.ID;
          Commit();
        },
  delegate() { Commit(); }
  );
    }

    public void Commit()
    {
      // A blank SystemId falls back to DefaultSystemId; if it is still blank, a message is shown
      // and the commit action is skipped.
      if (string.IsNullOrWhiteSpace(_parameters.SystemId))
      {
        _parameters.SystemId = _parameters.DefaultSystemId;
      }
      if (string.IsNullOrWhiteSpace(_parameters.SystemId))
      {
        _otherActions.Message(new QuavoZa.Communication.Bumblebee.Wide.WideResponseMessage() { Text = StartupTranslator.GetText("You did not select any system, did you?¤") });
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
