/*
 * Holds the launcher's startup settings and the state that startup steps share across threads.
 * Most public properties are filled from command-line switches through their CommandLine
 * attributes. Per-key sets record accepted terms documents, systems whose files were updated, and
 * username/password pairs that worked. Launcher version state and launcher metadata each have
 * their own lock. Wide service clients are built on demand and cached by interface type. Setting
 * the binary link, the owner process or the authentication result clears that cache, so the next
 * Get*Service call builds a client from the new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Communication.Translator;
using QuavoZa.Communication;
using QuavoZa.Startup.Bumblebee.CommandLineStuff;
using QuavoZa.Startup.Bumblebee.Client;

namespace QuavoZa.Startup.Bumblebee
{
    public class StartupParameters : IStartupParameters, ILaunchingValues
    {
        /// <summary>
        /// Backing field for PermissionId; its setter derives the three permission flags from it.
        /// </summary>
        private string permissionId;
        private LauncherVersionStateEnum launcherState;
        private LauncherMetaData launcherMetadata;
        private bool launcherMetaDataLoadStarted;
        private IBinaryLink widelink;
        private Uri wideUri;
        private AuthenticationResult authenticationResult;
        private IOwnerProcess ownerProcess;
        /// <summary>
        /// Used as a case-insensitive set keyed by document id; the stored values are always null
        /// and only key presence matters.
        /// </summary>
        private Dictionary<string, object> acceptedTermsOfServiceDocuments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Case-insensitive set of system ids whose client files finished updating; the values are
        /// unused nulls.
        /// </summary>
        private Dictionary<string, object> updatedFiles = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// List rather than set, so repeated adds keep duplicates and lookups scan linearly.
        /// </summary>
        private List<KeyValuePair<string, string>> goodUsernamePasswordCombinations = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Separate lock objects let readers of the launcher state and readers of the metadata
        /// proceed without waiting on each other.
        /// </summary>
        private object lockLauncherState = new object();
        private object lockLauncherMetaData = new object();
        /// <summary>
        /// Client cache keyed by the requested interface type. Its instance is also the lock that
        /// guards widelink, wideUri, ownerProcess and authenticationResult.
        /// </summary>
        private Dictionary<Type, object> loadedServices = new Dictionary<Type, object>();

        /// <summary>
        /// Options starts as an empty array so callers can enumerate it without a null check.
        /// DefaultPermission starts true, which is what the PermissionId setter computes for a null
        /// id.
        /// </summary>
        public StartupParameters()
        {
            Options = new KeyValuePair<string, string>[0];
            DefaultPermission = true;
        }

        /// <summary>
        /// Copies by reflection. For each public property on copyFrom's runtime type, it copies the
        /// value when StartupParameters has a public property of the same name; names with no match
        /// are skipped. Field initializers still run, so the new instance starts with empty term,
        /// file and credential sets and an empty service cache.
        /// </summary>
        public StartupParameters(IStartupParameters copyFrom)
        {
            foreach (var fromProperty in copyFrom.GetType().GetProperties())
            {
                var toProperty = typeof(StartupParameters).GetProperty(fromProperty.Name);

                if (toProperty != null)
                {
                    toProperty.SetValue(this, fromProperty.GetValue(copyFrom, null), null);
                }
            }
        }

        [CommandLine("cu", "Culture", "Default culture ID", "-cu 1053")]
        public int CultureID { get; set; }

        [CommandLine("l", "Language", "Default language", "-l Swedish")]
        public LanguageEnum Language { get; set; }

        [CommandLine("fc", "ForcedCulture", "Forced culture ID (will override any user settings)", "-fc 1053")]
        public int ForcedCultureID { get; set; }

        [CommandLine("fl", "ForcedLanguage", "Forced language (will override any user settings)", "-fl Swedish")]
        public LanguageEnum ForcedLanguage { get; set; }

        [CommandLine("u", "Username", "Name (email) of user to sign in", "-u john.doe@acme.com")]
        public string Username { get; set; }

        [CommandLine("p", "Password", "Password that corresponds to Username", "-p abcd12345")]
        public string Password { get; set; }

        [CommandLine("s", "SystemId", "Id (system key) of QuavoZa system to start", "-s AB1234")]
        public string SystemId { get; set; }

        [CommandLine("c", "ClientId", "Id of QuavoZa client to start", "-c AB1234.5", "-c \"My shortcut\"")]
        public string ClientId { get; set; }

        [CommandLine("ds", "DefaultSystemId", "Id of QuavoZa system to be default in list", "-ds AB1234")]
        public string DefaultSystemId { get; set; }

        [CommandLine("dc", "DefaultClientId", "Id of QuavoZa client to be default in list", "-dc AB1234.5", "-dc \"My shortcut\"")]
        public string DefaultClientId { get; set; }

        [CommandLine("w", "WideUrl", "Address of Wide Server (logon server) to use. Only used for internal test purposes")]
        public string WideUrl { get; set; }

        [CommandLine("qw", "QueryWideUrl", "Force user to select Wide Url (address to logon server). Only used for internal test purposes")]
        public bool QueryWideUrl { get; set; }

        [CommandLine("iu", "ImpersonateUserID", "Id of user to impersonate", "-iu 554872")]
        public string ImpersonateUserID { get; set; }

        [CommandLine("pe", "PermissionId", "Id of permission for session", "-pe 2234")]
        public string PermissionId
        {
            get { return permissionId; }
            set
            {
                permissionId = value;

                // Worked cases: null, blank, "Default" or "ImpersonatedsPermission" set
                // DefaultPermission. "All" sets only FullPermission, and "Elevated" sets only
                // ElevatedPermission. Comparisons are case-sensitive, so "all" leaves all three
                // flags false.
                DefaultPermission = string.IsNullOrWhiteSpace(permissionId) || permissionId.Equals("Default") || permissionId.Equals("ImpersonatedsPermission");
                FullPermission = permissionId == "All";
                ElevatedPermission = permissionId == "Elevated";
            }
        }

        /// <summary>
        /// Set only through the constructor or the PermissionId setter.
        /// </summary>
        public bool DefaultPermission { get; private set; }

        [Obsolete("Elevated permissions was removed with job #142154")]
        public bool ElevatedPermission { get; private set; }

        public bool FullPermission { get; private set; }

        [CommandLine("a", "ShowAdvancedOptions", "Make \"Show advanced options\" checked by default", "-a")]
        public bool ShowAdvancedOptions { get; set; }

        [CommandLine("ih", "IntegrationServiceHostId", "Id of integration host to start (used only for test purposes)")]
        public string IntegrationServiceHostId { get; set; }

        [CommandLine("k", "KillPreviousProcessSilent", "Kill any running instances of QuavoZa while updating software", "-k")]
        public bool KillPreviousProcessSilent { get; set; }

        [CommandLine("dd", "DownloadDebugInfo", "Download extra files for client debugging and testing", "-dd")]
        public bool DownloadDebugInfo { get; set; }

        [CommandLine("di", "DownloadIntegrationFiles", "Ensure that files needed for integration services are downloaded", "-di")]
        public bool DownloadIntegrationFiles { get; set; }

        [CommandLine("cc", "ClearLocalCache", "Delete all client cache files such as images and binaries", "-cc")]
        public bool ClearLocalCache { get; set; }

        [CommandLine("at", "AcceptTermsOfService", "Silently accept the Terms Of Service", "-at")]
        public bool AcceptTermsOfService { get; set; }

        [CommandLine("esu", "ExtendSuperUserList", "Show all available systems for super users (used only for test purposes)", "-esu")]
        public bool ExtendSuperUserList { get; set; }

        [CommandLine("scf", "SkipClientFileUpdate", "Do not try to update the local client files", "-scf")]
        public bool SkipClientFileUpdate { get; set; }

        [CommandLine("scid", "SsoClientId", "ClientId property of Sso configuration (internal use only)")]
        public string SsoClientId { get; set; }

        [CommandLine("srid", "SsoResourceId", "ResourceId property of Sso configuration (internal use only)")]
        public string SsoResourceId { get; set; }

        [CommandLine("sru", "SsoRedirectUri", "RedirectUri property of Sso configuration (internal use only)")]
        public string SsoRedirectUri { get; set; }

        public IEnumerable<string> DefaultUserNames { get; set; }

        public KeyValuePair<string, string>[] Options { get; set; }

        internal UserAccess[] UserAccess { get; set; }

        internal IEntryPoint EntryPoint { get; set; }

        internal UserInfo UserInformation { get; set; }

        /// <summary>
        /// Assigning through the indexer makes repeat calls harmless. Lookups ignore case, so
        /// "ToS1" and "tos1" count as the same document.
        /// </summary>
        internal void AcceptTermsOfServiceDocument(string id)
        {
            lock (acceptedTermsOfServiceDocuments)
            {
                acceptedTermsOfServiceDocuments[id] = null;
            }
        }

        internal bool IsTermsOfServiceDocumentAccepted(string id)
        {
            lock (acceptedTermsOfServiceDocuments)
            {
                return acceptedTermsOfServiceDocuments.ContainsKey(id);
            }
        }

        /// <summary>
        /// True once AddFilesUpdatedComplete has been called for this system id in any letter case.
        /// </summary>
        internal bool FilesAreUpdated(string systemId)
        {
            lock (updatedFiles)
            {
                return updatedFiles.ContainsKey(systemId);
            }
        }

        internal void AddFilesUpdatedComplete(string systemId)
        {
            lock (updatedFiles)
            {
                updatedFiles[systemId] = null;
            }
        }

        /// <summary>
        /// The username is trimmed before storing, while the password is kept exactly as given.
        /// Adding the same pair twice stores it twice.
        /// </summary>
        internal void AddKnownUsernamePasswordCombination(string username, string password)
        {
            lock (goodUsernamePasswordCombinations)
            {
                goodUsernamePasswordCombinations.Add(new KeyValuePair<string, string>(username.Trim(), password)); 
            }
        }

        internal bool IsGoodKnownUsernamePasswordCombination(string username, string password)
        {
            // Returns early, without taking the lock, for a blank username or an empty password.
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            lock (goodUsernamePasswordCombinations)
            {
                // A match needs the username equal to a stored, trimmed name ignoring case, and
                // the password equal with exact case. This argument itself is not trimmed.
                return goodUsernamePasswordCombinations.Any(x => x.Key.Equals(username, StringComparison.OrdinalIgnoreCase) && x.Value == password);
            }
        }

        internal LauncherVersionStateEnum LauncherVersionState
        {
            get 
            {
                // Read under the same lock that SetLauncherState writes under, so callers never
                // see a state from a different call than the one that set it.
                lock (lockLauncherState)
                {
                    // Stays Unknown, the enum's first value, until SetLauncherState is first
                    // called.
                    return launcherState; 
                }
            }
        }

        internal string LauncherSetupPath { get; private set; }

        internal void SetLauncherState(LauncherVersionStateEnum state, string setupExePath)
        {
            lock (lockLauncherState)
            {
                // State and setup path are assigned together inside one lock, so they always come
                // from the same call.
                launcherState = state;
                LauncherSetupPath = setupExePath;
            }
        }

        internal bool LauncherMetaDataLoadStarted
        {
            get
            {
                // Guarded by the same lock as LauncherMetaData, so the started flag and the loaded
                // metadata share one lock.
                lock (lockLauncherMetaData)
                {
                    return launcherMetaDataLoadStarted;
                }
            }

            set
            {
                lock (lockLauncherMetaData)
                {
                    launcherMetaDataLoadStarted = value;
                }
            }
        }

        internal LauncherMetaData LauncherMetaData
        {
            get 
            {
                lock (lockLauncherMetaData)
                {
                    return launcherMetadata; 
                }
            }

            set
            {
                lock (lockLauncherMetaData)
                {
                    launcherMetadata = value;
                }
            }
        }

        internal string CannotStartReason { get; set; }

        /// <summary>
        /// Under the loadedServices lock, returns the instance cached for T, or calls create and
        /// caches its result. The factory runs inside the lock, so it reads link, URI, owner
        /// process and authentication result as one consistent set. The cast holds because only
        /// this method stores entries, always keyed by typeof(T).
        /// </summary>
        private T GetOrCreate<T>(Func<T> create)
        {
            lock (loadedServices)
            {
                object service;

                if (!loadedServices.TryGetValue(typeof(T), out service))
                {
                    service = create();
                    loadedServices[typeof(T)] = service;
                }

                return (T)service;
            }
        }

        internal void SetWideBinaryLink(IBinaryLink link, Uri uri)
        {
            lock (loadedServices)
            {
                // Clients cached for the previous link or URI are dropped and rebuilt on their
                // next request.
                loadedServices.Clear();

                widelink = link;
                wideUri = uri;
            }
        }

        internal void SetAuthenticationResult(TryResult<AuthenticationResult> result)
        {
            lock (loadedServices)
            {
                loadedServices.Clear();

                // A failed result clears the stored result, so GetCurrentToken then returns null.
                if (result.Success)
                {
                    authenticationResult = result.Result;
                }
                else
                {
                    authenticationResult = null;
                }
            }
        }

        /// <summary>
        /// Returns a new provider each call; every provider reads the live authentication state of
        /// this instance.
        /// </summary>
        internal IAuthenticationTokenProvider GetTokenProvider()
        {
            return new SilentTokenProvider(this);
        }

        internal class SilentTokenProvider : IAuthenticationTokenProvider
        {
            private StartupParameters _parameters;

            public SilentTokenProvider(StartupParameters parameters)
            {
                _parameters = parameters;
            }

            public string GetCurrentToken()
            {
                // Locks loadedServices, the same lock SetAuthenticationResult takes, so a token is
                // never read while the result is being replaced.
                lock (_parameters.loadedServices)
                {
                    if (_parameters.authenticationResult == null)
                    {
                        return null;
                    }

                    return _parameters.authenticationResult.AuthenticationToken;
                }
            }

            public void Refresh()
            {
                // Logs on again with the stored Username and Password through the cached
                // authentication client. SetAuthenticationResult then clears the cache, so user
                // and file clients are rebuilt with the new result when next requested.
                var result = _parameters.GetAuthenticationService().Logon(_parameters.Username, _parameters.Password);

                _parameters.SetAuthenticationResult(result);
            }
        }

        internal void SetOwnerProcess(IOwnerProcess process)
        {
            lock (loadedServices)
            {
                // The cached clients were built with the old owner process's ClientId, so they are
                // discarded.
                loadedServices.Clear();

                ownerProcess = process;
            }
        }

        internal IWideUserService GetUserService()
        {
            // The client gets the authentication result current at creation time plus a token
            // provider for later refreshes. The factory reads ownerProcess.ClientId, so
            // SetOwnerProcess must run before the first call.
            return GetOrCreate<IWideUserService>(() => 
                new WideUserServiceClient(widelink, wideUri, ownerProcess.ClientId, authenticationResult, new SilentTokenProvider(this)));
        }

        internal IWideLanguageService GetLanguageService()
        {
            // Unlike the user and file clients, the language, open and authentication clients are
            // built without an authentication result or token provider.
            return GetOrCreate<IWideLanguageService>(() =>
                new WideLanguageServiceClient(widelink, wideUri, ownerProcess.ClientId));
        }

        internal IOpenWideUserService GetOpenWideService()
        {
            return GetOrCreate<IOpenWideUserService>(() =>
                new OpenWideUserServiceClient(widelink, wideUri, ownerProcess.ClientId));
        }

        internal IWideAuthenticationService GetAuthenticationService()
        {
            return GetOrCreate<IWideAuthenticationService>(() => 
                new WideAuthenticationServiceClient(widelink, wideUri, ownerProcess.ClientId));
        }

        internal class EncryptionKeyProviderWrappingParameters : IEncryptionKeyProvider
        {
            private StartupParameters _parameters;

            public EncryptionKeyProviderWrappingParameters(StartupParameters parameters)
            {
                _parameters = parameters;
            }

            /// <summary>
            /// Delegates to whichever authentication result is stored at call time, so keys follow
            /// the latest logon. No lock is taken here, and a null result throws
            /// NullReferenceException.
            /// </summary>
            public void GetCurrent(out string keyId, out Guid key)
            {
                _parameters.authenticationResult.GetCurrent(out keyId, out key);
            }
        }

        internal IEncryptionKeyProvider GetWideEncryptionKeyProvider()
        {
            // Like GetTokenProvider, returns a new wrapper bound to this instance instead of a
            // cached one.
            return new EncryptionKeyProviderWrappingParameters(this);
        }

        internal IWideFileService GetFileService()
        {
            // Built the same way as the user service client: the current authentication result
            // plus a refreshing token provider.
            return GetOrCreate<IWideFileService>(() =>
                new WideFileServiceClient(widelink, wideUri, ownerProcess.ClientId, authenticationResult, new SilentTokenProvider(this)));
        }

        internal ITranslatorProvider TranslatorProvider { get; set; }

        /// <summary>
        /// Unknown is the default value of launcherState until SetLauncherState is first called.
        /// </summary>
        internal enum LauncherVersionStateEnum
        { 
            Unknown,
            Pending,
            UpdateAvailable,
            Obsolete,
            OK
        }
    }
}
