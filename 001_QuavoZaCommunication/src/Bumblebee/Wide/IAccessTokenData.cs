using System;
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    /// <summary>
    /// Hides implementation of AccessToken on the service providing system.
    /// Maintains the public contract
    /// </summary>
    public interface IAccessTokenData
    {
        /// <summary>
        /// System and system user ids are strings here, while IUserHandler uses int system user
        /// ids.
        /// </summary>
        String SystemId { get; }
        String SystemUserId { get; }
        Guid TokenID { get; }
        Guid GlobalUserID { get; }
        Guid SessionKey { get; }
        Boolean AllowImpersonate { get; }
        Boolean AllowAnyPermission { get; }
        Boolean IsBusinessAdministrator { get; }
        IEnumerable<KeyValuePair<String, String>> Metadata { get; }
        /// <summary>
        /// A string token, alongside the Guid TokenID and SessionKey.
        /// </summary>
        string WideAuthenticationToken { get; }
    }
}
