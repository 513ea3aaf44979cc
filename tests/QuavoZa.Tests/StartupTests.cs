/*
 * Checks startup pieces that need no server: command-line parsing and writing, clearing system
 * folders, the edit-parameters window, the login page, stored defaults and page switching in
 * LauncherWindow. The UI tests run through UiDriver.OnUiThread. The folder test uses the real
 * FolderService with a random system id and deletes what it made in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuavoZa.Communication;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.Startup.Bumblebee.CommandLineStuff;
using QuavoZa.Startup.Bumblebee.DesktopProcess;
using QuavoZa.Startup.Bumblebee.Disk;
using QuavoZa.Startup.Bumblebee.UI;
using QuavoZa.Startup.Bumblebee.UI.Pages;
using Xunit;

namespace QuavoZa.Tests
{
    public class StartupTests
    {
        [Fact]
        public void ParseAndSetTakesKnownSwitchesAndEnumsAndGivesBackUnknownOnes()
        {
            var parameters = new DesktopCommandLineParameters();
            KeyValuePair<string, string>[] unknown;
            // Switches may start with "-" or "/". "-a" has no value and sets a bool, "Swedish" is
            // parsed into the enum, and the unknown "-simulate" comes back with its value.
            CommandLineParser.ParseAndSet(parameters, new[] { "-u", "anna@example.com", "-iu", "554872", "/SystemId", "AB1234", "-l", "Swedish", "-a", "-simulate", "Data Source=x" }, out unknown);

            Assert.Equal("anna@example.com", parameters.Username);
            Assert.Equal("554872", parameters.ImpersonateUserID);
            Assert.Equal("AB1234", parameters.SystemId);
            Assert.Equal(LanguageEnum.Swedish, parameters.Language);
            Assert.True(parameters.ShowAdvancedOptions);
            Assert.False(parameters.Help);
            Assert.Equal(new[] { new KeyValuePair<string, string>("simulate", "Data Source=x") }, unknown);
            // A value with no switch before it, here "2" after "-p 1", throws ArgumentException.
            Assert.Throws<System.ArgumentException>(() => CommandLineParser.ParseAndSet(new DesktopCommandLineParameters(), new[] { "-p", "1", "2" }, out unknown));
        }

        [Fact]
        public void GetCommandLineArgumentsGivesOnlyWhatDiffersFromTheDefaults()
        {
            var defaults = new StartupParameters { WideUrl = "http://127.0.0.1/wide/", SystemId = "AB1234", AcceptTermsOfService = true };
            // The copy constructor starts from the defaults, so only ClientId, ClearLocalCache and
            // AcceptTermsOfService differ. A value containing a space is written in quotes.
            var current = new StartupParameters(defaults) { ClientId = "My shortcut", ClearLocalCache = true, AcceptTermsOfService = false };

            // A false bool whose default is true is written out, so that parsing gives it back.
            Assert.Equal("-c \"My shortcut\" -cc -at false", CommandLineParser.GetCommandLineArguments<DesktopCommandLineParameters>(current, defaults));
        }

        [Fact]
        public void ClearingASystemLeavesOtherSystemsAndItsOwnFilesOutsideTheCache()
        {
            var folders = new FolderService();
            // A random id keeps the folders apart from real systems. The sibling id starts with
            // the same text, which checks that clearing one system does not match on a prefix.
            var id = "QZ" + new System.Random().Next(100000, 999999);
            var own = folders.GetSystemFolders(id, "Flow cache");
            var sibling = folders.GetSystemFolders(id + "9", "Other");
            var files = new[] { Path.Combine(own.Cache, "a.txt"), Path.Combine(own.Cache, "sub", "b.txt"), Path.Combine(own.BinaryFiles, "c.dll"), Path.Combine(sibling.Cache, "d.txt") };
            foreach (var file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "x");
            }
            try
            {
                // Clearing the cache must empty it, subfolders included, and leave the bin folder
                // alone.
                folders.ClearSystemCacheFolder(id, null);
                Assert.Empty(Directory.GetFileSystemEntries(own.Cache));
                Assert.True(File.Exists(files[2]));
                // Clearing the whole system removes its bin file but not the sibling's cache file.
                folders.ClearSystemFolder(id, null);
                Assert.False(File.Exists(files[2]));
                Assert.True(File.Exists(files[3]));
            }
            finally
            {
                // The parent of Cache is the system's own root, so this removes everything the
                // test created.
                Directory.Delete(Path.GetDirectoryName(own.Cache), true);
                Directory.Delete(Path.GetDirectoryName(sibling.Cache), true);
            }
        }

        [Fact]
        public void EditStartParametersPutsBackWhatItWroteWhenALaterValueFails()
        {
            UiDriver.OnUiThread(() =>
            {
                var parameters = new StartupParameters { WideUrl = "http://127.0.0.1/wide/" };
                using (var window = new EditStartParametersWindow(parameters))
                {
                    // Text boxes are collected one level down, from the window's direct child
                    // containers.
                    var boxes = window.Controls.Cast<Control>().SelectMany(x => x.Controls.OfType<TextBox>()).ToArray();
                    boxes.First(x => x.Text == "http://127.0.0.1/wide/").Text = "http://changed/wide/";
                    // Only this box's default text "0" is used to find it; a non-number there
                    // makes saving fail after the URL was already changed.
                    boxes.First(x => x.Text == "0").Text = "not a number";
                    // Closes the error box that the failed value brings up, so the accept click
                    // can finish.
                    UiDriver.WhenOpen<Form>(box => { box.Close(); return true; });
                    window.AcceptButton.PerformClick();
                    Assert.True(window.WasCanceled);
                    Assert.Equal("http://127.0.0.1/wide/", parameters.WideUrl);
                }
            });
        }

        [Fact]
        public void LoginPageWithoutSsoParametersGoesOnToThePassword()
        {
            UiDriver.OnUiThread(() =>
            {
                using (var page = new LoginPage())
                {
                    // A null second argument means no SSO settings, so Commit is expected to move
                    // to the password step, whose button reads "SIGN IN".
                    page.Init(new LoginPageParameters(new StartupParameters { Username = "anna@example.com" }, null), () => { }, () => { });
                    page.Commit();
                    Assert.Equal("SIGN IN", UiDriver.Find<LauncherButton>(page).Caption);
                }
            });
        }

        [Fact]
        public void DefaultParameterServiceGivesBackTheLastSystemClientAndRecentUsers()
        {
            var folders = new TempFolderService();
            DefaultParameterService.AppendRecentUser(folders, "anna@example.com");
            DefaultParameterService.AppendRecentUser(folders, "bert@example.com");
            // Recent users compare without case and the newest spelling wins: anna, bert, ANNA
            // gives ANNA then bert.
            DefaultParameterService.AppendRecentUser(folders, "ANNA@example.com");
            DefaultParameterService.SetLastClientId(folders, "AB1234", "AB1234.5");
            // The default client id follows the last system, so AB1234 gives AB1234.5 even though
            // CD5678's id was set later.
            DefaultParameterService.SetLastClientId(folders, "CD5678", "CD5678.1");
            DefaultParameterService.SetLastSystemId(folders, "AB1234");

            var defaults = DefaultParameterService.GetDefaultParameters(folders);
            Assert.Equal(new[] { "ANNA@example.com", "bert@example.com" }, defaults.DefaultUserNames);
            Assert.Equal("AB1234", defaults.DefaultSystemId);
            Assert.Equal("AB1234.5", defaults.DefaultClientId);
            Assert.False(string.IsNullOrEmpty(defaults.WideUrl));
            // A fresh folder yields an empty list of recent users, not null.
            Assert.Empty(DefaultParameterService.GetDefaultParameters(new TempFolderService()).DefaultUserNames);
        }

        [Fact]
        public void LauncherWindowShowsOnePageAtATime()
        {
            UiDriver.OnUiThread(() =>
            {
                using (var window = new LauncherWindow())
                {
                    var page = new CannotStartPage();
                    page.Init("No network", () => { });
                    window.ShowContent(page, LauncherPageFormatEnum.WithLogotype);
                    Assert.Same(window, page.FindForm());

                    // ShowProgress disposes the previous page and leaves a single ProgressPage in
                    // the window's container.
                    window.ShowProgress("Starting QuavoZa¤", new[] { "Calling entry point...¤" });
                    Assert.True(page.IsDisposed);
                    Assert.IsType<ProgressPage>(window.Controls.Cast<Control>().SelectMany(x => x.Controls.Cast<Control>()).Single());

                    // ClearContent leaves no page at all.
                    window.ClearContent();
                    Assert.Empty(window.Controls.Cast<Control>().SelectMany(x => x.Controls.Cast<Control>()));
                }
            });
        }
    }
}
