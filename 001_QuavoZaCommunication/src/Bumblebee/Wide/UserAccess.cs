using System;
using System.Linq;
using QuavoZa.Communication.Bumblebee.ServiceRelay;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	/// <summary>
	/// Terms of service document waiting for the user to accept it.
	/// </summary>
	public class TermsOfServiceDocument
	{
		public string DocumentId { get; set; }
		public string AcceptCaption { get; set; }
		public string AcceptPhrase { get; set; }
		public string Url { get; set; }
		public string DocumentText { get; set; }
		/// <summary>
		/// Tells how the document should be shown; pending documents are not filtered by this
		/// value.
		/// </summary>
		public TermsOfServiceViewEnum View { get; set; }
	}

	public class SystemInfo
	{
		//system key that is entered in Quavoza Bumblebee login screen
		public string Key { get; set; }
		//shortened name of the customer who we made the system for
		public string Text { get; set; }
		//description about the system
		public string Description { get; set; }
		//The domain where the system is being used comes from
		public BusinessDomain BusinessDomain { get; set; }
		//IP/Mask addr in CIDR form which can help determine if user is located in the same network
		public string[] Addresses { get; set; }
		//the UI colors that should be used by the client application to keep coherence between the system UI and the client's UI 
		public string SkinTheme { get; set; }

		/// <summary>
		/// Open status of the system, sent back along with the rest of the system information.
		/// </summary>
		public SystemOpenStatusInfo OpenStatusInfo { get; set; }
	}

	/// <summary>
	/// Access data returned at login; the token data, token id and session key belong to one
	/// session and should be kept together.
	/// </summary>
	public class UserAccess
	{
		//This token has the login access information with the permissions
		public byte[] SystemAccessTokenData { get; set; }

		//This is the ID of the UserAccessToken
		public Guid SystemAccessTokenID { get; set; }
		//This is the  gobal user ID of the user
		public Guid GlobalUserID { get; set; }
		//This is the system information of the system when the user is logging in
		public SystemInfo System { get; set; }
		//This is the encryption key to use for the messages sent to the Secure Server
		public Guid SessionEncryptionKey { get; set; }
		//If any Terms of Service documents are available to for accepting they will be here, for the specified User. They will not be filtered by View type
		public TermsOfServiceDocument PendingTermsOfServiceAccept { get; set; }
		//This is the systems user id
		public string SystemUserID { get; set; }
		//This specifies if the user is allowed to impersonate other users or not
		public bool AllowImpersonate { get; set; }

		/// <summary>
		/// Kept only so serialized data keeps its shape; new code should not read it.
		/// </summary>
		[Obsolete("Elevated permissions was removed with job #142154")]
		public bool AllowElevatedPermission { get; set; }

		public bool AllowAnyPermission { get; set; }
	}
}
