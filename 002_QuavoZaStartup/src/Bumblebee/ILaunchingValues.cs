using System;
using System.Collections.Generic;
using QuavoZa.Communication;

namespace QuavoZa.Startup.Bumblebee
{
	/// <summary>
	/// Represents the launching input data from the user.
	/// </summary>
	/// <remarks>To extend informaton to the client, use the generic option variable</remarks>
	public interface ILaunchingValues
	{
		/// <summary>
		/// Gets the culture ID that overrides other values.
		/// </summary>
		int CultureID { get; }
		/// <summary>
		/// Gets the language to be used that overrides other values.
		/// </summary>
		LanguageEnum Language { get; }

		/// <summary>
		/// Gets the username to login with.
		/// </summary>
		string Username { get; }
		/// <summary>
		/// Gets the password to use for login.
		/// </summary>
		string Password { get; }

		/// <summary>
		/// Gets the System ID for the QuavoZa client to use.
		/// </summary>
		string SystemId { get; }
		/// <summary>
		/// Gets the Client ID for the QuavoZa client to use.
		/// </summary>
		string ClientId { get; }
		/// <summary>
		/// Gets the URL to the wide server.
		/// </summary>
		string WideUrl { get; }
		/// <summary>
		/// Gets id for impersonate user.
		/// </summary>
		string ImpersonateUserID { get; }
		/// <summary>
		/// Gets the PermissionId used when the user log in.
		/// </summary>
		string PermissionId { get; }
		/// <summary>
		/// Gets value indicating if the default permission should be used.
		/// </summary>
		bool DefaultPermission { get;}
		/// <summary>
		/// Gets value indicating if the elevated permission should be used.
		/// </summary>
		[Obsolete("Elevated permissions was removed with job #142154")]
		bool ElevatedPermission { get; }
		/// <summary>
		/// Gets value indicating if the full permission should be used.
		/// </summary>
		bool FullPermission { get;}
		/// <summary>
		/// The id of the QuavoZa Integration Service host to launch
		/// </summary>
		string IntegrationServiceHostId { get; }

		/// <summary>
		/// Gets the options used to launch the QuavoZa Client.
		/// </summary>
		/// <remarks>Intentionally used to pass information for special launches.</remarks>
		KeyValuePair<string, string>[] Options { get; }
	}
}
