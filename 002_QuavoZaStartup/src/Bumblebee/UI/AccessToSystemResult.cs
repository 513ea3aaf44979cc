/*
 * Bundles what a sign-in produced (authentication result, user info, user access, terms flag) and
 * hands out the stored token through the token-provider interface.
 */
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public class AccessToSystemResult : IAuthenticationTokenProvider
    {
        /// <summary>
        /// True only when all three objects are set and TermsOfServiceAccepted is true; any one
        /// missing makes it false.
        /// </summary>
        public bool     Success                 => this.AuthenticationResult != null && this.TermsOfServiceAccepted && this.UserInfo != null && this.UserAccess != null;
        internal bool   TermsOfServiceAccepted;

        public AuthenticationResult AuthenticationResult { get; set; } = null;
        public UserInfo             UserInfo { get; set; } = null;
        public UserAccess           UserAccess { get; set; } = null;

        /// <summary>
        /// Dereferences AuthenticationResult directly, so call it only once Success is true.
        /// </summary>
        public string GetCurrentToken()
        {
            return this.AuthenticationResult.AuthenticationToken;
        }

        public void Refresh()
        {
            //  Bara vänta
        }
    }
}
