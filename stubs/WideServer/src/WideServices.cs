// Stand-in for the Wide server's services, answering the launcher from the data file (WideData)
// and the sign-in state (WideKeyProvider): logon, users, systems, client files, system status and
// the launcher's own setup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.WideServer
{
    internal static class Answer
    {
        public static TryResult<WideResponseMessage> Message(bool success, string text)
        {
            return new TryResult<WideResponseMessage>(new WideResponseMessage { Caption = "Wide", Text = text }, success);
        }

        public static TryResult<T> Fail<T>()
        {
            return new TryResult<T>(default(T), false);
        }
    }

    /// <summary>
    /// Logs a user on with the password of the data file; an SSO or not yet activated user cannot
    /// log on with a password.
    /// </summary>
    public class WideAuthenticationService : IWideAuthenticationService
    {
        private readonly string _dataFile;

        public WideAuthenticationService(string dataFile)
        {
            _dataFile = dataFile;
        }

        public TryResult<AuthenticationResult> Logon(string username, string password)
        {
            var user = WideData.Load(_dataFile).FindUser(username);
            if (user == null || user.Sso || !user.Activated || string.IsNullOrEmpty(password) || user.Password != password)
            {
                return Answer.Fail<AuthenticationResult>();
            }
            return new TryResult<AuthenticationResult>(WideKeyProvider.Issue(user), true);
        }
    }

    /// <summary>
    /// The signed-in user's own information and system access, and the administration of limited
    /// users.
    /// </summary>
    public class WideUserService : IWideUserService
    {
        private readonly string _dataFile;

        public WideUserService(string dataFile)
        {
            _dataFile = dataFile;
        }

        private static string CurrentUsername
        {
            get { return WideTokenContextManager.Current.Username; }
        }

        private static UserAccess ToUserAccess(WideData data, WideUser user, WideAccess access)
        {
            var system = data.FindSystem(access.SystemKey);
            var terms = system.TermsOfService;
            return new UserAccess
            {
                GlobalUserID = user.GlobalId,
                System = new SystemInfo
                {
                    Key = system.Key,
                    Text = system.Text,
                    Description = system.Description,
                    OpenStatusInfo = new SystemOpenStatusInfo { SystemStatus = system.Status }
                },
                SessionEncryptionKey = WideTokenContextManager.Current.Authentication.EncryptionKey,
                PendingTermsOfServiceAccept = terms != null && !user.AcceptedTermsOfService.Contains(terms.DocumentId) ? terms : null,
                SystemUserID = access.SystemUserID,
                AllowImpersonate = access.AllowImpersonate,
                AllowAnyPermission = access.AllowAnyPermission
            };
        }

        public IEnumerable<UserAccess> GetAllUserAccess(bool includeAllForSuperDuperUsers)
        {
            var data = WideData.Load(_dataFile);
            var user = data.FindUser(CurrentUsername);
            return data.AccessOf(user).Select(x => ToUserAccess(data, user, x)).ToArray();
        }

        public TryResult<UserAccess> GetUserToSystemAccess(string systemId)
        {
            var data = WideData.Load(_dataFile);
            var user = data.FindUser(CurrentUsername);
            var access = data.AccessOf(user).FirstOrDefault(x => string.Equals(x.SystemKey, systemId, StringComparison.OrdinalIgnoreCase));
            return access == null ? Answer.Fail<UserAccess>() : new TryResult<UserAccess>(ToUserAccess(data, user, access), true);
        }

        public TryResult<WideResponseMessage> AcceptTermsOfService(string documentId, LanguageEnum msgLanguage)
        {
            var username = CurrentUsername;
            WideData.Update(_dataFile, data =>
            {
                var user = data.FindUser(username);
                if (!user.AcceptedTermsOfService.Contains(documentId))
                {
                    user.AcceptedTermsOfService.Add(documentId);
                }
            });
            return Answer.Message(true, string.Empty);
        }

        public TryResult<UserInfo> GetUserInformation(LanguageEnum msgLanguage)
        {
            var user = WideData.Load(_dataFile).FindUser(CurrentUsername);
            return new TryResult<UserInfo>(new UserInfo
            {
                Username = user.Username,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Language = user.Language,
                GlobalId = user.GlobalId,
                AllowBusinessAdministrationInLauncher = user.AdministersLimitedUsers
            }, true);
        }

        /// <summary>
        /// A user may change itself; one who administers limited users may change those.
        /// </summary>
        private TryResult<WideResponseMessage> ChangeUser(string userToChange, Action<WideUser> change, string doneText)
        {
            TryResult<WideResponseMessage> result = null;
            var username = CurrentUsername;
            WideData.Update(_dataFile, data =>
            {
                var caller = data.FindUser(username);
                var user = data.FindUser(userToChange);
                if (user == null || !(user == caller || (caller.AdministersLimitedUsers && user.Limited)))
                {
                    result = Answer.Message(false, "You may not change the user \"" + userToChange + "\".");
                    return;
                }
                change(user);
                result = Answer.Message(true, doneText.Replace("[USER]", user.Username));
            });
            return result;
        }

        public TryResult<WideResponseMessage> SetPassword(string userToChange, string newPassword, LanguageEnum msgLanguage)
        {
            if (string.IsNullOrWhiteSpace(newPassword))
            {
                return Answer.Message(false, "A password cannot be empty.");
            }
            return ChangeUser(userToChange, user =>
            {
                user.Password = newPassword;
                user.Activated = true;
            }, "The password of [USER] is set.");
        }

        public TryResult<WideResponseMessage> SetLanguage(string userToChange, LanguageEnum languageToSet, LanguageEnum msgLanguage)
        {
            return ChangeUser(userToChange, user => user.Language = languageToSet, string.Empty);
        }

        private WideAccess FindAccess(string systemId)
        {
            var data = WideData.Load(_dataFile);
            return data.AccessOf(data.FindUser(CurrentUsername)).FirstOrDefault(x => string.Equals(x.SystemKey, systemId, StringComparison.OrdinalIgnoreCase));
        }

        public TryResult<IEnumerable<SystemPermission>> GetUsersSystemPermissions(string systemId, LanguageEnum msgLanguage)
        {
            var access = FindAccess(systemId);
            return access == null ? Answer.Fail<IEnumerable<SystemPermission>>() : new TryResult<IEnumerable<SystemPermission>>(access.Permissions, true);
        }

        public TryResult<IEnumerable<SystemUser>> GetUsersSystemImpersonations(string systemId, LanguageEnum msgLanguage)
        {
            var access = FindAccess(systemId);
            if (access == null)
            {
                return Answer.Fail<IEnumerable<SystemUser>>();
            }
            return new TryResult<IEnumerable<SystemUser>>(access.AllowImpersonate ? access.Impersonations : new List<SystemUser>(), true);
        }

        public TryResult<IEnumerable<LimitedUser>> GetLimitedUsers(LanguageEnum msgLanguage)
        {
            var data = WideData.Load(_dataFile);
            if (!data.FindUser(CurrentUsername).AdministersLimitedUsers)
            {
                return Answer.Fail<IEnumerable<LimitedUser>>();
            }
            return new TryResult<IEnumerable<LimitedUser>>(data.Users.Where(x => x.Limited).Select(x =>
                new LimitedUser(x.Username, data.AccessOf(x).Select(a => data.FindSystem(a.SystemKey).Text).ToArray(), x.Activated, x.Language, x.GlobalId)).ToArray(), true);
        }
    }

    /// <summary>
    /// A system's client files are the files in its ClientFolder, its integration server files and
    /// announced files those in its IntegrationFolder and AnnouncedFolder; a file's id is taken
    /// from its content, so a changed file is a new file to the launcher. Program databases are
    /// the debug files.
    /// </summary>
    public class WideFileService : IWideFileService
    {
        private const string DEBUG_FILE_EXTENSION = ".pdb";
        private readonly string _dataFile;

        public WideFileService(string dataFile)
        {
            _dataFile = dataFile;
        }

        private IEnumerable<KeyValuePair<string, ClientFileInfo>> GetFiles(string systemId)
        {
            return GetFiles(systemId, x => x.ClientFolder, x => x.IntegrationFolder, x => x.AnnouncedFolder);
        }

        /// <summary>
        /// The files of the folders that the system names, in folder order; a folder it does not
        /// name has none.
        /// </summary>
        private IEnumerable<KeyValuePair<string, ClientFileInfo>> GetFiles(string systemId, params Func<WideSystem, string>[] folders)
        {
            var data = WideData.Load(_dataFile);
            var system = data.FindSystem(systemId);
            if (system == null || !data.AccessOf(data.FindUser(WideTokenContextManager.Current.Username)).Any(x => x.SystemKey == system.Key))
            {
                throw new UnauthorizedAccessException("No access to the system {" + systemId + "}");
            }
            using (var sha = SHA256.Create())
            {
                var paths = folders.Select(x => x(system)).Where(x => x != null).SelectMany(x => Directory.GetFiles(data.GetPath(x)).OrderBy(path => path));
                return paths.Select(path =>
                {
                    var content = File.ReadAllBytes(path);
                    return new KeyValuePair<string, ClientFileInfo>(path, new ClientFileInfo
                    {
                        FileId = BitConverter.ToUInt64(sha.ComputeHash(content), 0),
                        FileName = Path.GetFileName(path),
                        Length = (uint)content.Length
                    });
                }).ToArray();
            }
        }

        public TryResult<IEnumerable<ulong>> GetAllSupportedFileIds()
        {
            var data = WideData.Load(_dataFile);
            var user = data.FindUser(WideTokenContextManager.Current.Username);
            return new TryResult<IEnumerable<ulong>>(data.AccessOf(user).SelectMany(x => GetFiles(x.SystemKey)).Select(x => x.Value.FileId).Distinct().ToArray(), true);
        }

        public ClientFileDistribution GetClientFileDistribution(string systemId)
        {
            var files = GetFiles(systemId, x => x.ClientFolder).Select(x => x.Value).ToArray();
            return new ClientFileDistribution
            {
                SystemId = systemId,
                ClientFiles = files.Where(x => !x.FileName.EndsWith(DEBUG_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase)).ToArray(),
                DebugFiles = files.Where(x => x.FileName.EndsWith(DEBUG_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase)).ToArray(),
                IntegrationServerFiles = GetFiles(systemId, x => x.IntegrationFolder).Select(x => x.Value).ToArray()
            };
        }

        public byte[] GetFileData(string systemId, ulong fileId, uint start, uint length)
        {
            var path = GetFiles(systemId).First(x => x.Value.FileId == fileId).Key;
            using (var stream = File.OpenRead(path))
            {
                var buffer = new byte[Math.Min(length, Math.Max(0, stream.Length - start))];
                stream.Position = start;
                var read = 0;
                while (read < buffer.Length)
                {
                    read += stream.Read(buffer, read, buffer.Length - read);
                }
                return buffer;
            }
        }

        public IEnumerable<ClientFileInfo> GetAnnouncedFiles(string systemId)
        {
            return GetFiles(systemId, x => x.AnnouncedFolder).Select(x => x.Value).ToArray();
        }
    }

    /// <summary>
    /// What may be asked before logon: whether a user signs in through SSO, the account's status,
    /// and a password reset (the stand-in sends no e-mail; it only answers).
    /// </summary>
    public class OpenWideUserService : IOpenWideUserService
    {
        private readonly string _dataFile;

        public OpenWideUserService(string dataFile)
        {
            _dataFile = dataFile;
        }

        public TryResult<WideResponseMessage> IsUserSso(string username)
        {
            var user = WideData.Load(_dataFile).FindUser(username);
            return Answer.Message(user != null && user.Sso, string.Empty);
        }

        public TryResult<WideResponseMessage> CheckAccountStatus(string username)
        {
            var user = WideData.Load(_dataFile).FindUser(username);
            if (user == null)
            {
                return Answer.Message(false, "There is no account \"" + username + "\".");
            }
            if (!user.Activated)
            {
                return Answer.Message(false, "The account \"" + user.Username + "\" is not activated yet. Ask your administrator to activate it.");
            }
            return Answer.Message(true, string.Empty);
        }

        public TryResult<WideResponseMessage> ForgotPassword(string username, string machineName, string windowsUserName, string windowsDomain)
        {
            var user = WideData.Load(_dataFile).FindUser(username);
            if (user == null)
            {
                return Answer.Message(false, "There is no account \"" + username + "\".");
            }
            return Answer.Message(true, "Instructions on how to reset the password have been sent to " + user.Username + ".");
        }
    }

    public class WideSystemStatusService : IOpenWideSystemStatusService
    {
        private readonly string _dataFile;

        public WideSystemStatusService(string dataFile)
        {
            _dataFile = dataFile;
        }

        public SystemOpenStatusInfo GetSystemStatus(string systemKey, LanguageEnum language)
        {
            var system = WideData.Load(_dataFile).FindSystem(systemKey);
            return new SystemOpenStatusInfo { SystemStatus = system == null ? SystemOnlineStatusEnum.UnknownSystem : system.Status };
        }
    }

    /// <summary>
    /// The launcher versions of the data file and the setup program handed out for them.
    /// </summary>
    public class WideLauncherFileService : ILauncherFileService
    {
        private readonly string _dataFile;

        public WideLauncherFileService(string dataFile)
        {
            _dataFile = dataFile;
        }

        public LauncherSetupInfo GetLauncherSetupInfo()
        {
            var launcher = WideData.Load(_dataFile).Launcher;
            return new LauncherSetupInfo { MandatoryVersion = launcher.MandatoryVersion, OptionalVersion = launcher.OptionalVersion };
        }

        public byte[] GetSetupFileData(int version)
        {
            var data = WideData.Load(_dataFile);
            return File.ReadAllBytes(data.GetPath(data.Launcher.SetupFile));
        }
    }
}
