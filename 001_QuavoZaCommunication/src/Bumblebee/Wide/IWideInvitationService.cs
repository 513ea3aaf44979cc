/*
 * Invitation calls scoped by system key: batch invite, single uninvite, limited-domain suffix,
 * limited-username check and invite status. Each result comes wrapped in TryResult.
 */
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	public interface IWideInvitationService
	{
		TryResult<WideResponseMessage> Invite(string systemKey, IEnumerable<InviteData> inviteData, LanguageEnum msgLanguage);

		TryResult<WideResponseMessage> Uninvite(string systemKey, string systemUserId, LanguageEnum msgLanguage);

		TryResult<string> GetLimitedDomainSuffix(string systemKey);

		TryResult<WideResponseMessage> ValidateLimitedUsername(string systemKey, string username, LanguageEnum msgLanguage);

		TryResult<WideResponseMessage> GetInviteStatus(string systemKey, string systemUserId);
	}
}
