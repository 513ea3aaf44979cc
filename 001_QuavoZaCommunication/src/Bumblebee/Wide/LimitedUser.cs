/*
 * Holds a user's name, system access list, activation flag, language and id. One constructor
 * creates an empty instance and the other sets every property at once.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class LimitedUser
    {
        public LimitedUser()
        {
        }

        public LimitedUser(string username, string[] systemAccess, bool isActivated, LanguageEnum lang, Guid userId)
        {
            this.Username = username;
            this.SystemAccess = systemAccess;
            this.IsActivated = isActivated;
            this.Language = lang;
            this.UserId = userId;
        }

        public string Username { get; set; }
        public string[] SystemAccess { get; set; }
        public bool IsActivated { get; set; }
        public LanguageEnum Language { get; set; }
        public Guid UserId { get; set; }
    }
}
