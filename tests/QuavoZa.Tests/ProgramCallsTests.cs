/*
 * Runs the launcher's entry points against a local Wide service from WideFixture and a TDS server
 * fed by a JSON file. The calls covered are loading the integration host, running the robot,
 * reading simulator settings, signing in through the launcher window, handling quavoza: links and
 * the password dialog. xunit builds a new instance per test, so each test gets its own WideFixture
 * and TestOwnerProcess, which records progress lines and whether the owner exited. UI tests run on
 * UiDriver's thread and register their WhenOpen handlers before the call that shows the window,
 * because that call does not return while the window is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json.Linq;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.SqlServer;
using QuavoZa.Startup;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.Startup.Bumblebee.Client;
using QuavoZa.Startup.Bumblebee.Disk;
using QuavoZa.Startup.Bumblebee.UI;
using QuavoZa.Startup.Bumblebee.UI.Pages;
using Xunit;

namespace QuavoZa.Tests
{
    public class ProgramCallsTests
    {
        /// <summary>
        /// The Lazy swaps the process-wide FolderService.Current only once, and only when a test
        /// first reads Value. Every test that reads it then shares one temporary folder tree.
        /// </summary>
        private static readonly Lazy<TempFolderService> launcherFolders = new Lazy<TempFolderService>(() =>
        {
            var folders = new TempFolderService();
            // Installing it globally is what makes StartupService write downloaded binaries where
            // the integration test later looks for them.
            FolderService.Current = folders;
            return folders;
        });

        /// <summary>
        /// A field initializer, so it runs again for every test instance and no Wide state leaks
        /// between tests.
        /// </summary>
        private readonly WideFixture wide = new WideFixture();
        private readonly TestOwnerProcess owner = new TestOwnerProcess();

        /// <summary>
        /// Under Mono, System.Web's HttpUtility (which the library's XML helpers call) swaps this
        /// AppDomain's configuration for an empty web one, so SsoState takes its defaults from the
        /// tests' App.config as soon as the tests are loaded.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void ReadSsoSettings()
        {
            // RunClassConstructor runs the static constructor at most once, so later uses of
            // SsoState keep the values read here.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SsoState).TypeHandle);
        }

        private StartupParameters Parameters(string username, string password, string systemId)
        {
            // The host id "integration" is the value the integration test expects back as HostID.
            return new StartupParameters { WideUrl = "http://127.0.0.1/wide/", Username = username, Password = password, SystemId = systemId, IntegrationServiceHostId = "integration", Language = LanguageEnum.English };
        }

        [Fact]
        public void LoadIntegrationServiceSignsInDownloadsAndHandsOutTheHost()
        {
            var folders = launcherFolders.Value;
            // Expected to sign in, fetch the system's files into its folders and return a host
            // that is not yet started.
            var host = StartupService.LoadIntegrationService(owner, Parameters("anna@example.com", "anna123", "CD5678"), wide.Link);
            Assert.Equal("integration", host.HostID);
            host.Start();
            // Start is checked through the owner's last progress line, not through the host
            // itself.
            Assert.Equal("Integration host integration: Started", owner.Progress.Last());
            // The bin folder is keyed by system id and friendly name, for example CD5678[Contoso
            // Mill]. A definition file there shows the download landed in the shared temp tree.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folders.GetSystemFolders("CD5678", "Contoso Mill").BinaryFiles, EntryPointResolver.ENTRYPOINT_DEFINITON_FILE)));

            // A wrong password and a user without access to the system each end in a plain
            // Exception whose message is checked.
            Assert.Equal("Bad credentials", Assert.Throws<Exception>(() => StartupService.LoadIntegrationService(owner, Parameters("anna@example.com", "nope", "CD5678"), wide.Link)).Message);
            Assert.Contains("does not have access to system {AB1234}", Assert.Throws<Exception>(() => StartupService.LoadIntegrationService(owner, Parameters("bert@example.com", "bert123", "AB1234"), wide.Link)).Message);
        }

        /// <summary>
        /// The robot's tables in a copy of the SQL Server stand-in's data file, served on a free
        /// loopback port, and the connection string that reaches them.
        /// </summary>
        private string RobotTables(Action<JObject> change, out string dataFile)
        {
            // The checked-in robot.json is only read. The caller's edit goes into a copy under the
            // fixture's folder, so LogRows can later read what the server wrote without touching
            // the original.
            var data = JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(WideFixture.RepositoryRoot, "stubs", "SqlServer", "robot.json")));
            change(data);
            dataFile = System.IO.Path.Combine(wide.Folders.Root, "robot.json");
            System.IO.File.WriteAllText(dataFile, data.ToString());
            // Port 0 lets the server take a free loopback port, which is read back through
            // server.Port for the "host,port" data source.
            var server = new TdsServer(new RobotDatabase(dataFile), 0);
            return "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=QuavoZaRobot;User ID=robot;Password=robot";
        }

        private static string[] LogRows(string dataFile)
        {
            // Flattens tLog rows in file order, for example ConfigKey acme-pulse, Action
            // PulseAction, TraceKey OpenCard gives "acme-pulse:PulseAction:OpenCard".
            return JObject.Parse(System.IO.File.ReadAllText(dataFile))["tLog"].Select(x => x["ConfigKey"] + ":" + x["Action"] + ":" + x["TraceKey"]).ToArray();
        }

        [Fact]
        public void InvokeRobotRunsTheConfiguredActionsLogsThemAndEnds()
        {
            // Read only to install the temp folder service before the robot starts.
            var folders = launcherFolders.Value;
            // acme-pulse's run is cut from 15 to 6 seconds.
            var connection = RobotTables(data => data["tConfiguration"][0]["TimeOutMinutes"] = 0.1, out var dataFile);

            // Returns before the robot finishes, so the test polls the owner for its exit.
            StartupService.InvokeRobot(owner, connection, "acme-pulse", wide.Link);

            var waited = System.Diagnostics.Stopwatch.StartNew();
            // Polls every 100 ms for up to 60 seconds; the assert after the loop tells a timeout
            // apart from a real exit.
            while (!owner.Exited && waited.Elapsed < TimeSpan.FromSeconds(60))
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.True(owner.Exited);
            var log = LogRows(dataFile);
            // The file starts with acme-pulse's OpenCard row and then contoso-update's row. After
            // the run only contoso-update's row is left before acme-pulse's new rows, so the run
            // cleared its own earlier rows and no others.
            Assert.Equal(new[] { "contoso-update:PulseAction:UpdateItem", "acme-pulse:PulseAction:OpenCard", "acme-pulse:PulseAction:QuickSearch", "acme-pulse:PulseAction:MoveToNextSelection" }, log.Take(4));
            Assert.Equal("acme-pulse:Information:Exit", log.Last());
        }

        [Fact]
        public void SimulatorConfigurationNeedsItsRowAndClearsTheLogOnlyWhenAsked()
        {
            // Row 1 is contoso-update's row; its sequence gets "Dance", an action name the
            // simulator does not know.
            var connection = RobotTables(data => data["tConfiguration"][1]["SimulatorActionSequence"] = "OpenCard,Dance", out var dataFile);

            // A key with no configuration row fails at construction, with the key in braces in the
            // message.
            Assert.Equal("Can not find simulation configuration for {nokey}", Assert.Throws<Exception>(() => new SimulatorConfiguration(connection, "nokey")).Message);
            Assert.Equal("Unknown action {Dance} in configuration", Assert.Throws<Exception>(() => new SimulatorConfiguration(connection, "contoso-update")).Message);
            // Neither failed construction cleared or wrote any log rows, so the rows are exactly
            // those of the file.
            Assert.Equal(new[] { "acme-pulse:PulseAction:OpenCard", "contoso-update:PulseAction:UpdateItem" }, LogRows(dataFile));
        }

        [Fact]
        public void VerifyAccessToSystemSignsInAcceptsTheTermsAndGivesAWorkingToken()
        {
            UiDriver.OnUiThread(() =>
            {
                var messages = new List<string>();
                // Returning false keeps the timer polling until the login page is on the window.
                UiDriver.WhenOpen<LauncherWindow>(window =>
                {
                    var login = UiDriver.Find<LoginPage>(window);
                    if (login == null) return false;
                    // The boxes are taken before the first Commit, so the password box must
                    // already be among the page's controls.
                    var boxes = login.Controls.OfType<TextBox>().ToArray();
                    // At first exactly one box is visible. The username goes there, and Commit
                    // moves on to the password step.
                    boxes.Single(x => x.Visible).Text = "anna@example.com";
                    login.Commit();
                    boxes.Single(x => x.UseSystemPasswordChar || x.PasswordChar != '\0').Text = "anna123";
                    login.Commit();
                    // Registered only after the password is committed, so it polls for the terms
                    // page that follows sign-in.
                    UiDriver.WhenOpen<LauncherWindow>(w =>
                    {
                        var terms = UiDriver.Find<AcceptTermsOfServicePage>(w);
                        // The null-conditional lets early ticks pass; the handler returns false
                        // until the terms page appears.
                        terms?.Commit();
                        return terms != null;
                    });
                    return true;
                });

                // Any question the launcher asks is answered No, and reported messages are
                // collected so that an empty list means no error.
                var result = VerifySystemAccessService.VerifyAccessToSystem(null, "", wide.Link, WideFixture.WideUri, new string[0], "AB1234", owner.ClientId, messages.Add, q => FeedbackAnswerEnum.No);

                Assert.Empty(messages);
                Assert.True(result.Success);
                Assert.Equal("AB1234", result.UserAccess.System.Key);
                // A new client built from the returned token shows the token works and that the
                // terms are no longer pending.
                var users = new WideUserServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId, result.AuthenticationResult, result);
                Assert.Equal("Andersson", users.GetUserInformation(LanguageEnum.English).Result.LastName);
                Assert.Null(users.GetUserToSystemAccess("AB1234").Result.PendingTermsOfServiceAccept);
            });
        }

        [Fact]
        public void VerifyAccessToSystemTakesAnSsoUserToTheSignInProvider()
        {
            UiDriver.OnUiThread(() =>
            {
                var messages = new List<string>();
                UiDriver.WhenOpen<LauncherWindow>(window =>
                {
                    var login = UiDriver.Find<LoginPage>(window);
                    if (login == null) return false;
                    // Only the username is given; for this user the login is expected to go to the
                    // external provider, not to a password.
                    login.Controls.OfType<TextBox>().Single(x => x.Visible).Text = "sso@example.com";
                    login.Commit();
                    // Closing the window after the commit is what lets VerifyAccessToSystem
                    // return.
                    window.Close();
                    return true;
                });

                var result = VerifySystemAccessService.VerifyAccessToSystem(null, "", wide.Link, WideFixture.WideUri, new string[0], "CD5678", owner.ClientId, messages.Add, q => FeedbackAnswerEnum.No);

                // What the provider at the launcher's SSO settings answers this user, asked directly.
                var provider = new AuthenticationContext(SsoState.DEFAULT_SSO_AUTHORITY).AcquireTokenAsync(SsoState.DEFAULT_SSO_RESOURCE_ID, SsoState.DEFAULT_SSO_CLIENT_ID, SsoState.DEFAULT_SSO_REDIRECT_URI,
                    new PlatformParameters(PromptBehavior.Auto), new UserIdentifier("sso@example.com", UserIdentifierType.OptionalDisplayableId));
                // The provider's own error is fetched here so that the expected launcher message
                // is built from it rather than hard-coded.
                var error = Assert.Throws<AggregateException>(() => provider.Wait()).InnerException;
                // Exactly one message, made of a fixed prefix and the provider's error text.
                Assert.Equal(new[] { "External authentication provider reported an error: " + error.Message }, messages);
                Assert.Null(result.AuthenticationResult);
            });
        }

        [Fact]
        public void QuavoZaLinksRoundTripAndReachTheCallback()
        {
            // Links have the form quavoza:/v2/{system}/OpenItem/{id}; here id 42 and system
            // AB1234.
            var link = URI.ItemLinks.GetHyperlinkFromItemId(42, "AB1234");
            Assert.Equal("quavoza:/v2/AB1234/OpenItem/42", link);
            Assert.Equal(42, URI.ItemLinks.GetIdFromHyperlink(link, out var systemKey));
            Assert.Equal("AB1234", systemKey);

            long opened = 0;
            // The current system "ab1234" still matches the link's AB1234, so the comparison
            // ignores case.
            URI.HandleQuavoZaUri(link, "ab1234", id => opened = id);
            Assert.Equal(42, opened);
            // A link built without a system key opens in whatever system is current, here CD5678.
            URI.HandleQuavoZaUri(URI.ItemLinks.GetHyperlinkFromItemId(7), "CD5678", id => opened = id);
            Assert.Equal(7, opened);
            // A link for AB1234 while CD5678 is current throws instead of calling back.
            Assert.Throws<NotImplementedException>(() => URI.HandleQuavoZaUri(link, "CD5678", id => { }));
            // A quavoza link with an unsupported version throws. A link that is not quavoza at all
            // is classified, not thrown.
            Assert.Throws<URI.BadUriException>(() => URI.GetQuavozaHyperlinkType("quavoza:/v1/AB1234/OpenItem/42"));
            Assert.Equal(URI.QuavoZaHyperLinkType.notQuavoZaHyperLink, URI.GetQuavozaHyperlinkType("https://example.com/"));
        }

        [Fact]
        public void PasswordFormGivesTheTypedPasswordOrNothingWhenClosed()
        {
            UiDriver.OnUiThread(() =>
            {
                UiDriver.WhenOpen<PasswordForm>(form =>
                {
                    // Find searches depth first and takes the first TextBox, which is expected to
                    // be the password box.
                    UiDriver.Find<TextBox>(form).Text = "s3cret";
                    ((IButtonControl)form.AcceptButton).PerformClick();
                    return true;
                });
                // Accepting gives (true, typed text).
                Assert.Equal((true, "s3cret"), PasswordForm.GetPassword(null));

                UiDriver.WhenOpen<PasswordForm>(form =>
                {
                    UiDriver.Find<TextBox>(form).Text = "typed";
                    // Closing without accepting discards the typed text, giving (false, "").
                    form.Close();
                    return true;
                });
                Assert.Equal((false, ""), PasswordForm.GetPassword(null));
            });
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler's module initializer attribute, which net48 lacks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
