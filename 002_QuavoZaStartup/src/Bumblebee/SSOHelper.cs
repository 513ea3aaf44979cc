using System;
using System.Net.Http;
using System.Text;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json;
using QuavoZa.Communication.Bumblebee.Wide;
using AuthenticationResult = QuavoZa.Communication.Bumblebee.Wide.AuthenticationResult;

namespace QuavoZa.Startup.Bumblebee
{
    /// <summary>
    /// Single sign-on: the user signs in at the external provider through ADAL, and the Wide
    /// server trades the provider's access token for a Wide AuthenticationResult.
    /// </summary>
    public static class SSOHelper
    {
        /// <summary>
        /// ADAL is waited on with Result, so its failures arrive as an AggregateException for the
        /// caller to handle. A token the Wide server does not accept is reported through message.
        /// Where the launcher's login page set no state (another program's sign-in), the defaults go.
        /// </summary>
        public static (AuthenticationResult result, string username, bool success) DoSsoLogin(string username, Uri wideUrl, Action<string> message)
        {
            var state = SsoState.StaticSsoState ?? new SsoState();
            var context = new AuthenticationContext(state.Authority);
            var adalResult = context.AcquireTokenAsync(state.ResourceId, state.ClientId, state.RedirectUri,
                new PlatformParameters(PromptBehavior.Auto), new UserIdentifier(username, UserIdentifierType.OptionalDisplayableId)).Result;

            var result = new WideSsoClient(wideUrl).Logon(username, adalResult.AccessToken);
            if (result == null)
            {
                message("Your single sign-on was not accepted by the {Wide server}¤");
                return (null, username, false);
            }
            return (result, username, true);
        }
    }

    /// <summary>
    /// The Wide server's token trade: POST {Username, AccessToken} as JSON to SSO_LOGON_PATH under
    /// the Wide url; a success answers the AuthenticationResult as JSON.
    /// </summary>
    public class WideSsoClient : WebAPIClient
    {
        public const string SSO_LOGON_PATH = "ssologon.ashx";

        public WideSsoClient(Uri wideUrl) : base(new Uri(wideUrl.ToString().TrimEnd('/') + "/"))
        {
        }

        /// <summary>
        /// Null when the server refuses the token.
        /// </summary>
        public AuthenticationResult Logon(string username, string accessToken)
        {
            using (var client = InitClient())
            {
                var body = JsonConvert.SerializeObject(new { Username = username, AccessToken = accessToken });
                var response = client.PostAsync(SSO_LOGON_PATH, new StringContent(body, Encoding.UTF8, "application/json")).Result;
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<AuthenticationResult>(response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
