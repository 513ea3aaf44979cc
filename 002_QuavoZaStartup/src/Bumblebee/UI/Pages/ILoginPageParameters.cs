/*
 * Supplies a login page with credentials, default user names, advanced-option flags and launcher
 * metadata, plus message, forgotten-password and login operations.
 */
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Wide;
using System;
using System.Collections.Generic;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
	public interface ILoginPageParameters
	{
		void ForgotPassword(string username);
		string Username { get; }
		IEnumerable<string> DefaultUserNames { get; }
		bool ShowAdvancedOptions { get; set; }
		bool EnableAdvancedOptions { get; }
		LauncherMetaData LauncherMetaData { get; }
		string Password { get; }
		void Message(WideResponseMessage msg);
		TryResult<WideResponseMessage> TryLogin(string username, string password);
	}

	/// <summary>
	/// Adds single sign-on: the wide URL, the open user service and a login from an authentication
	/// result.
	/// </summary>
	public interface ILoginPageSSOParameters : ILoginPageParameters
	{
		IOpenWideUserService OpenWideUserService { get; }
		void TryLoginSso(AuthenticationResult res, string username);
		Uri WideUrl { get; }
	}
}
