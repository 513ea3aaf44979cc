using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	public interface IWideUserService
	{
		/// <summary>
		/// Returns a bare enumerable, not a TryResult like the other members.
		/// </summary>
		IEnumerable<UserAccess> GetAllUserAccess(bool includeAllForSuperDuperUsers);

		TryResult<UserAccess> GetUserToSystemAccess(string systemId);

		TryResult<WideResponseMessage> AcceptTermsOfService(string documentId, LanguageEnum msgLanguage);

		/// <summary>
		/// Get information about the current user
		/// </summary>
		TryResult<UserInfo> GetUserInformation(LanguageEnum msgLanguage);

		/// <summary>
		/// userToChange names the target user. msgLanguage sets the language of the response
		/// message.
		/// </summary>
		TryResult<WideResponseMessage> SetPassword(string userToChange, string newPassword, LanguageEnum msgLanguage);

		TryResult<WideResponseMessage> SetLanguage(string userToChange, LanguageEnum languageToSet, LanguageEnum msgLanguage);

        /// <summary>
        /// Scoped to one systemId; the result comes wrapped in TryResult.
        /// </summary>
        TryResult<IEnumerable<SystemPermission>> GetUsersSystemPermissions(string systemId, LanguageEnum msgLanguage);

        /// <summary>
        /// Scoped to one systemId, like GetUsersSystemPermissions.
        /// </summary>
        TryResult<IEnumerable<SystemUser>> GetUsersSystemImpersonations(string systemId, LanguageEnum msgLanguage);

		/// <summary>
		/// Get a list of the users of keywords Business, Administrator and owner.
		/// No password no role and no permission info is extracted
		/// </summary>
		TryResult<IEnumerable<LimitedUser>> GetLimitedUsers(LanguageEnum msgLanguage);
	}
}
