/*
 * Exposes the startup parameters to the login page and forwards its actions (forgotten password,
 * messages, login attempts) to the callback given at construction. The getters read straight from
 * the shared StartupParameters object, so they reflect its current values. ShowAdvancedOptions
 * also writes back to that object.
 */
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Wide;
using System.Collections.Generic;


namespace QuavoZa.Startup.Bumblebee.UI.Pages {
public class LoginPageParameters : ILoginPageParameters {

	StartupParameters _parameters;
	protected IOtherActionsCallback _otherActions;

	public LoginPageParameters(StartupParameters parameters, IOtherActionsCallback otherActions) {
		_parameters = parameters;
		_otherActions = otherActions;
	}

	public void ForgotPassword(string username) {
		_otherActions.ForgotPassword(username);
	}

	public string Username {
		get { return _parameters.Username; }
	}

	public IEnumerable<string> DefaultUserNames {
		get { return _parameters.DefaultUserNames; }
	}

	public bool ShowAdvancedOptions {
		get { return _parameters.ShowAdvancedOptions; }
		set {
			_parameters.ShowAdvancedOptions = value;
			// Turning advanced options on also sets ExtendSuperUserList; turning them off leaves
			// that flag as it was.
			if (value)
				_parameters.ExtendSuperUserList = true;
		}
	}

	public bool EnableAdvancedOptions {
		// Always reports advanced options as enabled, whatever the startup parameters hold.
		get { return true; }
	}
	public LauncherMetaData LauncherMetaData {
		get { return _parameters.LauncherMetaData; }
	}

	public string Password {
		get { return _parameters.Password; }
	}

	public void Message(WideResponseMessage msg) {
		_otherActions.Message(msg);
	}

	public TryResult<WideResponseMessage> TryLogin(string username, string password) {
		return _otherActions.TryLogin(username, password);
	}

} // end of class


} // end of namespace
