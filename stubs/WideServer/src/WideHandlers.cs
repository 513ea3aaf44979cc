// Stand-in for the Wide server's web pages, as xsp4 hosts them (Web.config maps the paths):
// bumblebeeservice.aspx answers the binary link, and ssologon.ashx trades a sign-in provider's
// access token for a Wide logon.
using System;
using System.IO;
using System.Web;
using System.Web.Configuration;
using Newtonsoft.Json;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;

namespace QuavoZa.WideServer
{
    public static class WideApplication
    {
        private static readonly Lazy<IRelayService[]> relays = new Lazy<IRelayService[]>(() => WideRelays.Create(DataFile, GetPath("WideLanguageFolder")));

        /// <summary>
        /// The data file named by the WideDataFile setting, relative to the application folder.
        /// </summary>
        public static string DataFile
        {
            get { return GetPath("WideDataFile"); }
        }

        public static IRelayService[] Relays
        {
            get { return relays.Value; }
        }

        private static string GetPath(string setting)
        {
            return Path.GetFullPath(Path.Combine(HttpRuntime.AppDomainAppPath, WebConfigurationManager.AppSettings[setting]));
        }
    }

    public class BumblebeeServiceHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var request = BinaryServerHelper.Receive(context.Request, context);
            switch (request.RequestType)
            {
                case NetRequestTypeEnum.Echo:
                    BinaryServerHelper.WriteResponse(context.Response, context, new BinaryLinkResponse { ResponseType = BinaryLinkResponseType.Success, Data = new byte[0] });
                    break;
                case NetRequestTypeEnum.Data:
                    BinaryServerHelper.WriteResponse(context.Response, context, WideRelays.Respond(WideApplication.Relays, request.Buffer));
                    break;
                default:
                    context.Response.ContentType = "text/html";
                    context.Response.Write(BinaryServerHelper.DEFAULT_HTML_RESPONSE);
                    break;
            }
        }
    }

    /// <summary>
    /// POST {Username, AccessToken}: an SSO user of the data file with a token gets a Wide logon
    /// as JSON. The stand-in cannot check the provider's signature, so any token is taken.
    /// </summary>
    public class SsoLogonHandler : IHttpHandler
    {
        private class SsoLogonRequest
        {
            public string Username { get; set; }
            public string AccessToken { get; set; }
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            SsoLogonRequest request;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                request = JsonConvert.DeserializeObject<SsoLogonRequest>(reader.ReadToEnd());
            }
            var user = WideData.Load(WideApplication.DataFile).FindUser(request?.Username);
            if (user == null || !user.Sso || string.IsNullOrEmpty(request.AccessToken))
            {
                context.Response.StatusCode = 403;
                return;
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(WideKeyProvider.Issue(user)));
        }
    }
}
