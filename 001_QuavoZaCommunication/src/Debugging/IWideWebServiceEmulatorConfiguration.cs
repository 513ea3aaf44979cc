/*
 * Read-only settings for emulating the Wide web service: system and user identity, credentials,
 * encryption key and algorithm, language, addresses, support link and client skin.
 */
using System;

namespace QuavoZa.Communication.Debugging
{
	public interface IWideWebServiceEmulatorConfiguration
	{
		String SystemKey { get; }
		String UserName { get; }
		String Password { get; }
		Int32 SystemUserID { get; }
		Guid GlobalUserID { get; }
		Guid SystemID { get; }
		Guid EncryptionKey { get; }
		String SystemFriendlyName { get; }
		EncryptionAlgorithmEnum EncryptionAlgorithm { get; }
		String SupportUrl { get; }
		LanguageEnum Language { get; }
		String[] SystemAddresses { get; }
		String AuthentificationKey { get; }
		String ClientSkin { get; }
	}
}
