/*
 * Drives the advanced options page against an in-process Wide fixture after a real sign-in. It
 * checks that the chosen system, system user and permission reach the start parameters, and that
 * SetPassword changes which passwords Logon accepts. SignedIn builds the parameters the page
 * reads. The fixture and owner are instance fields, and xUnit builds a new test class instance for
 * each test, so every test starts with its own fixture and owner process.
 */
using System.Linq;
using System.Windows.Forms;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.Startup.Bumblebee.UI.Pages;
using Xunit;

namespace QuavoZa.Tests
{
    public class AdvancedOptionsTests
    {
        private readonly WideFixture wide = new WideFixture();
        private readonly TestOwnerProcess owner = new TestOwnerProcess();

        /// <summary>
        /// The order matters: the fixture link and owner process are set before TryLogin, and the
        /// user information and access lists are read through the user service only after the login
        /// has succeeded.
        /// </summary>
        private StartupParameters SignedIn(string username, string password)
        {
            var parameters = new StartupParameters { WideUrl = "http://127.0.0.1/wide/", Language = LanguageEnum.English };
            parameters.SetWideBinaryLink(wide.Link, WideFixture.WideUri);
            parameters.SetOwnerProcess(owner);
            Assert.True(new OtherActionsCallback(owner, parameters).TryLogin(username, password).Success);
            parameters.UserInformation = parameters.GetUserService().GetUserInformation(LanguageEnum.English).Result;
            parameters.UserAccess = parameters.GetUserService().GetAllUserAccess(false).ToArray();
            return parameters;
        }

        [Fact]
        public void ChosenSystemUserAndPermissionReachTheStartParameters()
        {
            // The page is a Windows Forms control, so it is built and driven on the UI thread.
            UiDriver.OnUiThread(() =>
            {
                var parameters = SignedIn("anna@example.com", "anna123");
                var committed = false;
                using (var page = new AdvancedOptionsPage())
                {
                    page.Init(parameters, () => committed = true, () => { }, new OtherActionsCallback(owner, parameters));
                    // The combo boxes are found by their position among the page's controls: 0 is
                    // the system, 3 the system user and 4 the permission. Reordering the page's
                    // controls breaks these indexes.
                    var combos = page.Controls.OfType<ComboBox>().ToArray();
                    var system = combos[0];
                    system.SelectedItem = system.Items.Cast<SystemInfo>().Single(x => x.Key == "AB1234");
                    // Choosing a system that has users enables the system-user combo.
                    Assert.True(combos[3].Enabled);
                    combos[3].SelectedItem = combos[3].Items.Cast<SystemUser>().Single(x => x.NameInSystem == "Night operator");
                    // For this system the permissions come in the order Default, Planner,
                    // ReadOnly, All, so Last picks All, which Commit turns into FullPermission.
                    Assert.Equal(new[] { "Default", "Planner", "ReadOnly", "All" }, combos[4].Items.Cast<SystemPermission>().Select(x => x.Id));
                    combos[4].SelectedItem = combos[4].Items.Cast<SystemPermission>().Last();
                    page.Commit();

                    Assert.True(committed);
                    Assert.Equal("AB1234", parameters.SystemId);
                    // The chosen user is shown as Night operator, but operator is written, so
                    // Commit stores the user's id, not the shown name.
                    Assert.Equal("operator", parameters.ImpersonateUserID);
                    Assert.True(parameters.FullPermission);
                    Assert.False(parameters.DefaultPermission);
                    Assert.False(parameters.ShowAdvancedOptions);

                    // Switching to a system without users disables the user combo and leaves
                    // Default as the only permission.
                    system.SelectedItem = system.Items.Cast<SystemInfo>().Single(x => x.Key == "CD5678");
                    Assert.False(combos[3].Enabled);
                    Assert.Equal(new[] { "Default" }, combos[4].Items.Cast<SystemPermission>().Select(x => x.Id));
                    page.Commit();
                    // With no user to choose, the impersonated id becomes the empty string, and
                    // the single permission left sets DefaultPermission.
                    Assert.Equal(string.Empty, parameters.ImpersonateUserID);
                    Assert.True(parameters.DefaultPermission);
                }
            });
        }

        [Fact]
        public void SetPasswordChangesWhatLogsOn()
        {
            // The signed-in user makes three changes. An empty password for another account is
            // refused with this message. A change to the user's own password succeeds, and so does
            // a change to a third account's password.
            var anna = SignedIn("anna@example.com", "anna123").GetUserService();
            var refused = anna.SetPassword("bert@example.com", "", LanguageEnum.English);
            Assert.False(refused.Success);
            Assert.Equal("A password cannot be empty.", refused.Result.Text);
            Assert.True(anna.SetPassword("anna@example.com", "x", LanguageEnum.English).Success);
            Assert.True(anna.SetPassword("carl@example.com", "carl789", LanguageEnum.English).Success);

            var bert = SignedIn("bert@example.com", "bert123").GetUserService();
            // A second user who signs in may not set the third account's password.
            Assert.False(bert.SetPassword("carl@example.com", "stolen", LanguageEnum.English).Success);

            // A fresh logon client shows what the server now accepts: the third account's new
            // password works, and the first user's old password fails while the new one works.
            var logon = new WideAuthenticationServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId);
            Assert.True(logon.Logon("carl@example.com", "carl789").Success);
            Assert.False(logon.Logon("anna@example.com", "anna123").Success);
            Assert.True(logon.Logon("anna@example.com", "x").Success);
        }
    }
}
