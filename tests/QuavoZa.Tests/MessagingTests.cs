/*
 * Runs the messaging and network clients against a real Wide server process. IClassFixture shares
 * that process among all tests of the class, and the tests reach it through its service.aspx page.
 * One test sends a message through WideTerminal and has a MessageGateway deliver it to a local
 * SMTP listener. The others check address failover, service state, SSO logon, and how a server
 * exception reaches the client. Because the server's state lives for the whole class, the
 * gateway's second pass within the same test finds nothing left.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using QuavoZa.Communication;
using QuavoZa.Communication.Net;
using Xunit;

#pragma warning disable 612, 618
namespace QuavoZa.Tests
{
    public class MessagingTests : IClassFixture<WideServerProcess>
    {
        private static readonly Guid GatewayKey = new Guid("6f7c1b2e-54a3-4c1d-9a0e-2b8f3d4c5e61");
        private readonly WideServerProcess server;

        public MessagingTests(WideServerProcess server)
        {
            this.server = server;
        }

        /// <summary>
        /// A new Uri on each read, built from the fixture's base url.
        /// </summary>
        private Uri ServiceUri
        {
            get { return new Uri(server.Url + "service.aspx"); }
        }

        [Fact]
        public void MessageSentByWideTerminalArrivesAsAnEmailThroughTheGateway()
        {
            var attachment = Encoding.UTF8.GetBytes("line 1\nline 2");
            // The message carries a small text attachment and is sent with the system's
            // encryption, in the system-owner role.
            var message = new Message(Encryption.KeyFromPhrase("system:ab1234"), Guid.Empty, "Night report", "All machines ran.", string.Empty, "report.txt", attachment, null, null, null, null);
            using (var client = new BinaryClient(ServiceUri))
            {
                WideTerminal.SendMessage(message, Encryption.FromAutheticationKey("acme-works-system-key"), client, "AB1234", WideAccountRoleEnum.SystemOwner, "AB1234");
            }

            using (var smtp = new SmtpListener())
            {
                // The first gateway pass handles exactly one message, and the listener must
                // receive the mail within ten seconds. The attachment is checked in base64 with
                // line breaks removed, because the encoded body is wrapped over several lines.
                var gateway = new MessageGateway(new[] { ServiceUri }, GatewayKey, 1, new EmailService("127.0.0.1", smtp.Port), 10, null);
                Assert.Equal(1, gateway.HandleMessages());
                Assert.True(smtp.Mails.TryTake(out var mail, TimeSpan.FromSeconds(10)));
                Assert.Contains("Subject: Night report", mail);
                Assert.Contains("anna@example.com", mail);
                Assert.Contains("noreply@acme.example", mail);
                Assert.Contains("All machines ran.", mail);
                Assert.Contains("report.txt", mail);
                Assert.Contains(Convert.ToBase64String(attachment), mail.Replace("\r\n", ""));

                // A second pass finds nothing, so a handled message is not handed out again.
                Assert.Equal(0, gateway.HandleMessages());
            }
            using (var web = new WebClient())
            {
                // Role addressing sends a copy of the message to each user in the role.
                var held = web.DownloadString(ServiceUri).Split('\n').Where(x => x.EndsWith("\tNight report")).ToArray();
                // A plain GET of the service page lists messages one per line, tab-separated, with
                // the state first and the subject last. Exactly one line has this subject, and it
                // is marked Sent.
                Assert.StartsWith("Sent\t", Assert.Single(held));
            }
        }

        [Fact]
        public void BinaryClientFailsOverToTheLiveAddressAndReadsItsState()
        {
            // A free port with nothing listening gives a dead address. Because it is listed first,
            // the client must move to the live address, which GetCurrentAddress then reports.
            var dead = new Uri("http://127.0.0.1:" + WideServerProcess.FreePort() + "/wide/service.aspx");
            using (var client = new BinaryClient(new[] { dead, ServiceUri }, (IFeedback)null))
            {
                Assert.True(client.TestIsConnected(TimeSpan.FromSeconds(30)));
                Assert.Equal(ServiceUri.ToString(), client.GetCurrentAddress());
                Assert.Equal(ConnectionStatusEnum.Connected, client.Status);
            }
            using (var client = new BinaryClient(ServiceUri))
            {
                // An address that is online from the start connects without a test being asked for.
                var waited = System.Diagnostics.Stopwatch.StartNew();
                while (client.Status != ConnectionStatusEnum.Connected && waited.Elapsed < TimeSpan.FromSeconds(10))
                {
                    System.Threading.Thread.Sleep(10);
                }
                Assert.Equal(ConnectionStatusEnum.Connected, client.Status);
            }

            // On the live page GetServiceState reports Online and version 6. On the dead address
            // it reports Exception rather than throwing.
            var protocol = new HttpProtocolClient();
            protocol.Init(ServiceUri);
            protocol.GetServiceState(TimeSpan.FromSeconds(10), out var state, out var quality, out var version, out var description);
            Assert.Equal(ServiceStateEnum.Online, state);
            Assert.Equal(6, version);
            protocol.Init(dead);
            protocol.GetServiceState(TimeSpan.FromSeconds(10), out state, out quality, out version, out description);
            Assert.Equal(ServiceStateEnum.Exception, state);
        }

        [Fact]
        public void SsoTokenIsTradedForAWideLogonThatTheServicesTake()
        {
            var sso = new QuavoZa.Startup.Bumblebee.WideSsoClient(new Uri(server.Url));
            // Logon gives null when the provider token does not match the user and when the token
            // is empty.
            Assert.Null(sso.Logon("anna@example.com", "provider token"));
            Assert.Null(sso.Logon("sso@example.com", ""));
            var logon = sso.Logon("sso@example.com", "provider token");

            var link = new QuavoZa.Communication.Bumblebee.Network.BinarySocketClient();
            var uri = QuavoZa.Communication.Bumblebee.Wide.WideServiceHelper.GetServicePageUri(server.Url);
            // The logon from SSO works like one from Logon: its key and token are accepted by the
            // user service, which returns the user's details.
            var users = new QuavoZa.Communication.Bumblebee.Wide.WideUserServiceClient(link, uri, Guid.NewGuid(), logon, new QuavoZa.Communication.Bumblebee.ServiceRelay.StaticTokenProvider(logon.AuthenticationToken));
            Assert.Equal("Sigrid", users.GetUserInformation(LanguageEnum.English).Result.FirstName);
        }

        [Fact]
        public void ServerExceptionReachesTheClientAsOne()
        {
            using (var client = new BinaryClient(ServiceUri))
            {
                // This short buffer names a package type the server does not know. The client
                // throws with the server's FormatException as the inner exception, keeping its
                // message.
                var thrown = Assert.ThrowsAny<Exception>(() => client.GetSendData(new byte[] { 2, 99, 0, 0, 0, 0 }, TimeSpan.FromSeconds(10), new SocketCancelator()));
                var inner = Assert.IsType<FormatException>(thrown.InnerException);
                Assert.Equal("Unknown package type {99}", inner.Message);
            }
        }
    }
}
