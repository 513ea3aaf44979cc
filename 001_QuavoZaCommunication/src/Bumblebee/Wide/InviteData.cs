/*
 * Data needed to invite a user: login name, system user id, names, default language and
 * limited-user flag.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class InviteData
    {
        public string Username { get; set; }
        public string SystemUserId { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public LanguageEnum DefaultLanguage { get; set; }
        public bool IsLimitedUser { get; set; }
    }
}
