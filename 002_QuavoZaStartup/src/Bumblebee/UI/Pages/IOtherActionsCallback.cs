/*
 * Lets a launcher page log in by password or by sign-on result, request a forgotten password, show
 * messages, exit, and reach the user and language services.
 */
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
	public interface IOtherActionsCallback
	{
		void ForgotPassword(string username);
		TryResult<WideResponseMessage> TryLogin(string username, string password);
		void Message(WideResponseMessage msg);
		IWideUserService WideUserService { get; }
		IWideLanguageService LanguageService { get; }
		void Exit();
		TryResult<WideResponseMessage> TryLoginSso(AuthenticationResult res, string username);
	}
}
