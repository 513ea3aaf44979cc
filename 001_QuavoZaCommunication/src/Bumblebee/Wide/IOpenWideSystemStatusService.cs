/*
 * Returns status information for a system key in a requested language.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
	public interface IOpenWideSystemStatusService
	{
		SystemOpenStatusInfo GetSystemStatus(string systemKey, LanguageEnum language);
	}
}
