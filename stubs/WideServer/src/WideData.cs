// Stand-in for the Wide server's data: users, systems and who reaches which system, read from a
// JSON file at every call, so a change to the file (a system put into maintenance, say) shows at
// once. Changes that the services make (passwords, languages, accepted terms) are written back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.WideServer
{
    public class WideUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public LanguageEnum Language { get; set; }
        public bool Sso { get; set; }
        /// <summary>
        /// A limited user is listed to those who administer limited users; until it is activated
        /// (a password is set for it) it cannot log on.
        /// </summary>
        public bool Limited { get; set; }
        public bool Activated { get; set; } = true;
        public bool AdministersLimitedUsers { get; set; }
        public List<string> AcceptedTermsOfService { get; set; } = new List<string>();
        public string Email { get; set; }

        public Guid GlobalId
        {
            get { return Encryption.KeyFromPhrase(Username.ToLowerInvariant()); }
        }
    }

    public class WideSystem
    {
        public string Key { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public SystemOnlineStatusEnum Status { get; set; }
        /// <summary>
        /// The folder of the system's client files, relative to the data file.
        /// </summary>
        public string ClientFolder { get; set; }
        /// <summary>
        /// The folders of the system's integration server files and of the files it announces to
        /// the launchers' common cache, relative to the data file; a system without one has none.
        /// </summary>
        public string IntegrationFolder { get; set; }
        public string AnnouncedFolder { get; set; }
        public TermsOfServiceDocument TermsOfService { get; set; }
        /// <summary>
        /// The key that the system's own programs encrypt their messages with.
        /// </summary>
        public string AuthenticationKey { get; set; }
        public string Email { get; set; }

        public Guid GlobalId
        {
            get { return Encryption.KeyFromPhrase("system:" + Key.ToLowerInvariant()); }
        }
    }

    public class WideAccess
    {
        public string Username { get; set; }
        public string SystemKey { get; set; }
        public string SystemUserID { get; set; }
        public bool AllowImpersonate { get; set; }
        public bool AllowAnyPermission { get; set; }
        public List<SystemUser> Impersonations { get; set; } = new List<SystemUser>();
        public List<SystemPermission> Permissions { get; set; } = new List<SystemPermission>();
        /// <summary>
        /// The user's number in the system, and its roles there, for messages addressed to them.
        /// </summary>
        public int SystemUserNumber { get; set; }
        public List<WideAccountRoleEnum> Roles { get; set; } = new List<WideAccountRoleEnum>();
    }

    /// <summary>
    /// A key of the message gateway's encryption pool.
    /// </summary>
    public class WideGatewayKey
    {
        public int KeyIndex { get; set; }
        public Guid Key { get; set; }
    }

    public class WideLauncher
    {
        public int MandatoryVersion { get; set; }
        public int OptionalVersion { get; set; }
        /// <summary>
        /// The setup program handed out for OptionalVersion, relative to the data file.
        /// </summary>
        public string SetupFile { get; set; }
    }

    public class WideData
    {
        private static readonly object lockFile = new object();

        public List<WideUser> Users { get; set; } = new List<WideUser>();
        public List<WideSystem> Systems { get; set; } = new List<WideSystem>();
        public List<WideAccess> Access { get; set; } = new List<WideAccess>();
        public WideLauncher Launcher { get; set; } = new WideLauncher();
        /// <summary>
        /// The languages that the language service offers.
        /// </summary>
        public List<LanguageEnum> Languages { get; set; } = new List<LanguageEnum>();
        /// <summary>
        /// Each language's translations of the launcher's own texts, by the text as the launcher
        /// writes it.
        /// </summary>
        public Dictionary<LanguageEnum, Dictionary<string, string>> Phrases { get; set; } = new Dictionary<LanguageEnum, Dictionary<string, string>>();
        public List<WideGatewayKey> GatewayKeys { get; set; } = new List<WideGatewayKey>();

        [JsonIgnore]
        public string FileName { get; private set; }

        public static WideData Load(string fileName)
        {
            lock (lockFile)
            {
                var data = JsonConvert.DeserializeObject<WideData>(File.ReadAllText(fileName));
                data.FileName = fileName;
                return data;
            }
        }

        /// <summary>
        /// Reads the file, lets change alter it and writes it back, all under one lock.
        /// </summary>
        public static void Update(string fileName, Action<WideData> change)
        {
            lock (lockFile)
            {
                var data = Load(fileName);
                change(data);
                File.WriteAllText(fileName, JsonConvert.SerializeObject(data, Formatting.Indented, new StringEnumConverter()));
            }
        }

        public string GetPath(string relativePath)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(FileName), relativePath));
        }

        public WideUser FindUser(string username)
        {
            return Users.FirstOrDefault(x => string.Equals(x.Username, username?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public WideSystem FindSystem(string key)
        {
            return Systems.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<WideAccess> AccessOf(WideUser user)
        {
            return Access.Where(x => string.Equals(x.Username, user.Username, StringComparison.OrdinalIgnoreCase) && FindSystem(x.SystemKey) != null);
        }
    }
}
