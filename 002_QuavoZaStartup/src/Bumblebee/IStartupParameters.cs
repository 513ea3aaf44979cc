using QuavoZa.Communication;
using System.Collections.Generic;

namespace QuavoZa.Startup.Bumblebee
{
	/// <summary>
	/// Represents all input data provided to the QuavoZa Bumblebee-client.
	/// </summary>
	public interface IStartupParameters : ILaunchingValues
	{
		/// <summary>
		/// The culture ID that takes precedence at startup.
		/// </summary>
		int ForcedCultureID { get; }
		/// <summary>
		/// The language that takes precedence at startup.
		/// </summary>
		LanguageEnum ForcedLanguage { get; }
		/// <summary>
		/// Gets the default SystemId to use at startup
		/// </summary>
		string DefaultSystemId { get; }
		/// <summary>
		/// Gets the default ClientId to use at startup
		/// </summary>
		string DefaultClientId { get; }
		/// <summary>
		/// Gets the default usernames to use at startup
		/// </summary>
		IEnumerable<string>  DefaultUserNames { get; }
		/// <summary>
		/// Gets the a value indicating if the URL should be entered manually.
		/// </summary>
		bool QueryWideUrl { get; }
		/// <summary>
		/// Gets a value indicating if advanced options should be visible by default.
		/// </summary>
		bool ShowAdvancedOptions { get; }
		/// <summary>
		/// Gets a value indicating if a previous client should be stopped at startup silently.
		/// </summary>
		bool KillPreviousProcessSilent { get; }

		/// <summary>
		/// Gets a value indicating if already downloaded files should be replaced
		/// </summary>
		bool DownloadDebugInfo { get; }

		/// <summary>
		/// Gets a value indicating if already downloaded files for integration should be replaced
		/// </summary>
		bool DownloadIntegrationFiles { get; }

		/// <summary>
		/// Gets a value indicating if the local cache of all files should be cleared between launches.
		/// </summary>
		bool ClearLocalCache { get; }

		/// <summary>
		/// Gets a value indicating if user has accepted terms of service (TOS). If not do not start launcher.
		/// </summary>
		bool AcceptTermsOfService { get; }

		/// <summary>
		/// Gets a value indicating if client file update should be skipped at startup
		/// </summary>
		bool SkipClientFileUpdate { get; }




	}
}
