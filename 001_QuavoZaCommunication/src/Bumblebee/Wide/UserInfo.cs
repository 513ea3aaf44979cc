/*
 * Data holder for a user's profile: names, language, global id, the super user and launcher
 * administration flags, the business domains the user administers, and free-form key/value
 * metadata.
 */
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class UserInfo
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public LanguageEnum Language { get; set; }
        public Guid GlobalId { get; set; }
        public bool IsSuperDuperUser { get; set; }
        public System.Collections.Generic.IEnumerable<BusinessDomain> AdministratorOfBusinessDomains { get; set; }
        public bool AllowBusinessAdministrationInLauncher { get; set; }
        public System.Collections.Generic.KeyValuePair<string, string>[] Metadata { get; set; }
    }
}
