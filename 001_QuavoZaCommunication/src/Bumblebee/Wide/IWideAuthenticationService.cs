/*
 * Logs on with a username and password, returning a TryResult-wrapped authentication result.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
	public interface IWideAuthenticationService
	{
		TryResult<AuthenticationResult> Logon(string username, string password);
	}
}
