using System;
using System.IO;
using System.Linq;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Language;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.Startup.Bumblebee.Client;
using QuavoZa.Startup.Bumblebee.Disk;
using Xunit;

namespace QuavoZa.Tests
{
    public class WideTests
    {
        private readonly WideFixture wide = new WideFixture();
        private readonly TestOwnerProcess owner = new TestOwnerProcess();

        private AuthenticationResult Logon(string username, string password)
        {
            // A logon that fails stops the test here, so the callers can use the returned result
            // without checking it.
            var result = new WideAuthenticationServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId).Logon(username, password);
            Assert.True(result.Success);
            return result.Result;
        }

        private IntegrationTokenAndEncryptionProvider Tokens(AuthenticationResult logon, string username, string password)
        {
            return new IntegrationTokenAndEncryptionProvider(new WideAuthenticationServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId), logon, username, password);
        }

        private WideUserServiceClient UserService(string username, string password)
        {
            var tokens = Tokens(Logon(username, password), username, password);
            return new WideUserServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId, tokens, tokens);
        }

        private WideFileServiceClient AnnasFileService()
        {
            var tokens = Tokens(Logon("anna@example.com", "anna123"), "anna@example.com", "anna123");
            return new WideFileServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId, tokens, tokens);
        }

        [Fact]
        public void LogonTakesTheRightPasswordOnly()
        {
            var client = new WideAuthenticationServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId);
            // The wrong password, an unknown user and a known user with a wrong password must all
            // fail, and all without throwing.
            Assert.False(client.Logon("anna@example.com", "anna12").Success);
            Assert.False(client.Logon("nobody@example.com", "anna123").Success);
            Assert.False(client.Logon("carl@example.com", "x").Success);
            var first = Logon("anna@example.com", "anna123");
            // The upper-cased username must still log on, and the two logons must get different
            // tokens, so a token is issued per logon rather than per user.
            var second = Logon("ANNA@example.com", "anna123");
            Assert.NotEqual(first.AuthenticationToken, second.AuthenticationToken);
        }

        [Fact]
        public void SecureServicesAnswerOnlyATokenThatLogonIssued()
        {
            var logon = Logon("anna@example.com", "anna123");
            // The key and key id are real but the token was never issued; the wrong password means
            // no valid token can be obtained again with these credentials.
            var stranger = Tokens(new AuthenticationResult { AuthenticationToken = "made-up", EncryptionKey = logon.EncryptionKey, EncryptionKeyID = logon.EncryptionKeyID }, "anna@example.com", "wrong");
            var users = new WideUserServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId, stranger, stranger);
            // The refusal arrives as a BinaryLinkFailException whose response type is
            // AuthenticationFail, not as a failed result object.
            var refused = Assert.Throws<QuavoZa.Communication.Bumblebee.Network.BinaryLinkFailException>(() => users.GetUserInformation(LanguageEnum.English));
            Assert.Equal(QuavoZa.Communication.Bumblebee.Network.BinaryLinkResponseType.AuthenticationFail, refused.BinaryLinkResponse.ResponseType);
        }

        [Fact]
        public void SystemAccessAndUserInformationComeFromTheDataFile()
        {
            var users = UserService("anna@example.com", "anna123");
            var info = users.GetUserInformation(LanguageEnum.English);
            Assert.Equal("Anna", info.Result.FirstName);
            Assert.True(info.Result.AllowBusinessAdministrationInLauncher);

            var all = users.GetAllUserAccess(false).ToArray();
            // Anna sees both systems, in the data file's order.
            Assert.Equal(new[] { "AB1234", "CD5678" }, all.Select(x => x.System.Key));
            Assert.Equal("tos-2026", all[0].PendingTermsOfServiceAccept.DocumentId);
            Assert.Equal(SystemOnlineStatusEnum.Online, all[0].System.OpenStatusInfo.SystemStatus);

            Assert.True(users.AcceptTermsOfService("tos-2026", LanguageEnum.English).Success);
            // The lower-case key still finds AB1234, and accepting the document clears its pending
            // terms of service.
            Assert.Null(users.GetUserToSystemAccess("ab1234").Result.PendingTermsOfServiceAccept);

            var bert = UserService("bert@example.com", "bert123");
            // Bert has no access to AB1234, so the lookup reports failure instead of throwing, and
            // his list holds CD5678 only.
            Assert.False(bert.GetUserToSystemAccess("AB1234").Success);
            Assert.Equal("CD5678", bert.GetAllUserAccess(false).Single().System.Key);
        }

        [Fact]
        public void DistributionIsDownloadedToDiskAndSkippedWhenCurrent()
        {
            var files = AnnasFileService();

            Assert.Equal(EnsureFilesUpToDateResultEnum.Success, BinaryFileService.EnsureFilesOnDisk(wide.Folders, owner, files, "AB1234", "Acme Works", false, false));
            var bin = wide.Folders.GetSystemFolders("AB1234", "Acme Works").BinaryFiles;
            var dll = Path.Combine(bin, "QuavoZa.StandInClient.dll");
            Assert.Equal(File.ReadAllBytes(Path.Combine(wide.ClientFolder, "QuavoZa.StandInClient.dll")), File.ReadAllBytes(dll));
            Assert.False(File.Exists(Path.Combine(bin, "QuavoZa.StandInClient.pdb")));

            File.WriteAllText(Path.Combine(bin, "stray.txt"), "not handed out");
            // Progress is cleared so that the check below sees only the second run's messages.
            owner.Progress.Clear();
            var written = File.GetLastWriteTimeUtc(dll);
            // Waiting more than a second means a rewrite would change the last write time even on
            // file systems that store times to the second.
            System.Threading.Thread.Sleep(1100);
            Assert.Equal(EnsureFilesUpToDateResultEnum.Success, BinaryFileService.EnsureFilesOnDisk(wide.Folders, owner, files, "AB1234", "Acme Works", false, false));
            Assert.Equal(written, File.GetLastWriteTimeUtc(dll));
            // The second run leaves the current dll untouched, deletes the file the server did not
            // list, and reports no download.
            Assert.False(File.Exists(Path.Combine(bin, "stray.txt")));
            Assert.DoesNotContain(owner.Progress, x => x.StartsWith("Downloading"));
        }

        [Fact]
        public void IntegrationFilesJoinTheClientFilesOnlyWhenAskedFor()
        {
            var files = AnnasFileService();
            var integration = Path.Combine(wide.Folders.GetSystemFolders("AB1234", "Acme Works").BinaryFiles, "AcmeIntegration.txt");

            // With the last argument set to true the integration file is written into the binaries
            // folder. With false, as in the next call, it is removed again.
            Assert.Equal(EnsureFilesUpToDateResultEnum.Success, BinaryFileService.EnsureFilesOnDisk(wide.Folders, owner, files, "AB1234", "Acme Works", false, true));
            Assert.StartsWith("Acme Works integration server settings", File.ReadAllText(integration));
            Assert.Equal(EnsureFilesUpToDateResultEnum.Success, BinaryFileService.EnsureFilesOnDisk(wide.Folders, owner, files, "AB1234", "Acme Works", false, false));
            Assert.False(File.Exists(integration));
        }

        [Fact]
        public void AnnouncedFilesAreDownloadedIntoTheCommonCache()
        {
            var files = AnnasFileService();
            var cache = wide.Folders.GetCommonFileCacheFolder();

            BinaryFileService.EnsureAnnouncedFilesInCache(cache, owner, "AB1234", files);

            var announced = files.GetAnnouncedFiles("AB1234").Single();
            // GetFileCachePath places the announced file inside the common cache folder. AB1234
            // has exactly one announced file; CD5678 has none.
            Assert.StartsWith("Acme Works announcement", File.ReadAllText(BinaryFileService.GetFileCachePath(announced, cache)));
            Assert.Empty(files.GetAnnouncedFiles("CD5678"));
        }

        [Fact]
        public void LauncherTextsAreTranslatedFromTheDownloadedLanguages()
        {
            var languages = new WideLanguageServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId);
            // The language cache folder comes from the temp folders, so downloaded phrases do not
            // carry over from one test to another.
            var translators = new TranslatorProvider(LiveUpdatePhrasesFailSafe.GetLiveUpdatePhraseProviders(languages, wide.Folders.GetLanguageCacheFolder()));
            var swedish = translators.GetTranslator(LanguageEnum.Swedish);
            var waited = System.Diagnostics.Stopwatch.StartNew();
            // Until the Swedish phrases have loaded, a key comes back as its English text without
            // the trailing ¤. The loop polls every 10 ms for up to ten seconds; after that the
            // assertion below decides.
            while (swedish.GetText("Sign in¤") == "Sign in" && waited.Elapsed < TimeSpan.FromSeconds(10))
            {
                System.Threading.Thread.Sleep(10);
            }

            Assert.Equal(new[] { "Logga in", "Användarnamn", "NÄSTA" }, new[] { "Sign in¤", "{<Username>}¤", "NEXT¤" }.Select(swedish.GetText));
            Assert.Equal("Brugernavn", translators.GetTranslator(LanguageEnum.Danish).GetText("{<Username>}¤"));
            // English returns the text of the key itself, with the ¤ and the {< >} markers
            // removed.
            Assert.Equal("Username", translators.GetTranslator(LanguageEnum.English).GetText("{<Username>}¤"));
        }

        [Fact]
        public void EntryPointResolverLoadsTheStandInClientFromTheDownloadedFiles()
        {
            var tokens = Tokens(Logon("anna@example.com", "anna123"), "anna@example.com", "anna123");
            var files = new WideFileServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId, tokens, tokens);
            var users = new WideUserServiceClient(wide.Link, WideFixture.WideUri, owner.ClientId, tokens, tokens);
            var access = users.GetUserToSystemAccess("CD5678").Result;
            BinaryFileService.EnsureFilesOnDisk(wide.Folders, owner, files, "CD5678", "Contoso Mill", false, false);

            // WideUrl is the base of WideFixture.WideUri, so it points the resolver at the same
            // in-process relays.
            var parameters = new StartupParameters { WideUrl = "http://127.0.0.1/wide/", Username = "anna@example.com", SystemId = "CD5678" };
            var entryPoint = EntryPointResolver.GetEntryPoint(parameters, users.GetUserInformation(LanguageEnum.English).Result, access, owner, wide.Folders,
                files, null, users, wide.Link, tokens, tokens, null, null, BinaryFileService.GetInstalledDistribution(wide.Folders, "CD5678", "Contoso Mill"));

            Assert.Equal(new[] { "desktop", "planner" }, entryPoint.GetStartupClients().Select(x => x.Id));
            // The client id is matched regardless of case, and an unknown service host id throws
            // ArgumentException.
            Assert.True(entryPoint.ClientExists("PLANNER"));
            Assert.Equal("integration", entryPoint.LoadServiceHost("integration").HostID);
            Assert.Throws<ArgumentException>(() => entryPoint.LoadServiceHost("other"));
        }
    }
}
