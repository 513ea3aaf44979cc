using System;
using System.Configuration;

namespace QuavoZa.Startup.Bumblebee
{
    /// <summary>
    /// Where single sign-on goes: the sign-in authority, the launcher's client id and redirect
    /// uri, and the resource the token is asked for. The defaults are the application's settings
    /// (QuavoZa.Startup.exe.config).
    /// </summary>
    public class SsoState
    {
        public static readonly string DEFAULT_SSO_AUTHORITY = ConfigurationManager.AppSettings["SsoAuthority"];
        public static readonly string DEFAULT_SSO_CLIENT_ID = ConfigurationManager.AppSettings["SsoClientId"];
        public static readonly Uri DEFAULT_SSO_REDIRECT_URI = new Uri(ConfigurationManager.AppSettings["SsoRedirectUri"]);
        public static readonly string DEFAULT_SSO_RESOURCE_ID = ConfigurationManager.AppSettings["SsoResourceId"];

        public static SsoState StaticSsoState { get; set; }

        public string Authority { get; set; } = DEFAULT_SSO_AUTHORITY;
        public string ClientId { get; set; } = DEFAULT_SSO_CLIENT_ID;
        public Uri RedirectUri { get; set; } = DEFAULT_SSO_REDIRECT_URI;
        public string ResourceId { get; set; } = DEFAULT_SSO_RESOURCE_ID;
    }
}
