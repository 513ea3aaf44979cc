/*
 * Checks an authentication token string and validates access-token data.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
	public interface IWideTokenValidationService
	{
		bool IsAuthenticationValidToken(string token);
		AccessTokenValidationResult ValidateAccessToken(AccessTokenData tokendata);
	}
}
