using System.Collections.Generic;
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
            CommandLineParser.ParseAndSet(parameters, new[] { "-u", "anna@example.com", "/SystemId", "AB1234", "-l", "Swedish", "-a", "-simulate", "Data Source=x" }, out unknown);

            Assert.Equal("anna@example.com", parameters.Username);
            Assert.Null(parameters.ImpersonateUserID);
            Assert.Equal("AB1234", parameters.SystemId);
            Assert.Equal(LanguageEnum.Swedish, parameters.Language);
            Assert.True(parameters.ShowAdvancedOptions);
            Assert.False(parameters.Help);
            Assert.Equal(new[] { new KeyValuePair<string, string>("simulate", "Data Source=x") }, unknown);
            Assert.Throws<System.ArgumentException>(() => CommandLineParser.ParseAndSet(new DesktopCommandLineParameters(), new[] { "-p", "1", "2" }, out unknown));
        }

        [Fact]
        public void GetCommandLineArgumentsGivesOnlyWhatDiffersFromTheDefaults()
        {
            var defaults = new StartupParameters { WideUrl = "http://127.0.0.1/wide/", SystemId = "AB1234" };
            var current = new StartupParameters(defaults) { ClientId = "My shortcut", ClearLocalCache = true, AcceptTermsOfService = false };

            Assert.Equal("-c \"My shortcut\" -cc", CommandLineParser.GetCommandLineArguments<DesktopCommandLineParameters>(current, defaults));
        }

        [Fact]
        public void DefaultParameterServiceGivesBackTheLastSystemClientAndRecentUsers()
        {
            var folders = new TempFolderService();
            DefaultParameterService.AppendRecentUser(folders, "anna@example.com");
            DefaultParameterService.AppendRecentUser(folders, "bert@example.com");
            DefaultParameterService.AppendRecentUser(folders, "ANNA@example.com");
            DefaultParameterService.SetLastClientId(folders, "AB1234", "AB1234.5");
            DefaultParameterService.SetLastClientId(folders, "CD5678", "CD5678.1");
            DefaultParameterService.SetLastSystemId(folders, "AB1234");

            var defaults = DefaultParameterService.GetDefaultParameters(folders);
            Assert.Equal(new[] { "ANNA@example.com", "bert@example.com" }, defaults.DefaultUserNames);
            Assert.Equal("AB1234", defaults.DefaultSystemId);
            Assert.Equal("AB1234.5", defaults.DefaultClientId);
            Assert.False(string.IsNullOrEmpty(defaults.WideUrl));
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

                    window.ShowProgress("Starting QuavoZa¤", new[] { "Calling entry point...¤" });
                    Assert.True(page.IsDisposed);
                    Assert.IsType<ProgressPage>(window.Controls.Cast<Control>().SelectMany(x => x.Controls.Cast<Control>()).Single());

                    window.ClearContent();
                    Assert.Empty(window.Controls.Cast<Control>().SelectMany(x => x.Controls.Cast<Control>()));
                }
            });
        }
    }
}
