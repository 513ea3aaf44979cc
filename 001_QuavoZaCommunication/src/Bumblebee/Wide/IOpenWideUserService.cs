/*
 * Username-based account calls (status, forgotten password, SSO check), each returning a
 * TryResult-wrapped response message.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
	public interface IOpenWideUserService
	{
		TryResult<WideResponseMessage> CheckAccountStatus(string username);
		TryResult<WideResponseMessage> ForgotPassword(string username, string machineName, string windowsUserName, string windowsDomain);
		TryResult<WideResponseMessage> IsUserSso(string username);
	}
}
