using System;
using System.Globalization;
using System.IO;
using System.Linq;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee.Disk
{
    /// <summary>
    /// The start values that the last starts leave behind: recent users, the last system and the
    /// last client of each system. They are kept in the user folder and read at the next start.
    /// </summary>
    public static class DefaultParameterService
    {
        private const string FILE_NAME = "StartupDefaults.xml";
        private const string RECENT_USERS_KEY = "RecentUsers";
        private const string LAST_SYSTEM_KEY = "LastSystemId";
        private const string LAST_CLIENT_KEY_PREFIX = "LastClientId.";
        private const char SEPARATOR = ';';
        private const int MAX_RECENT_USERS = 10;
        /// <summary>
        /// One lock for all reads and writes of the file in this process. Update calls Load while
        /// holding it, which works because a C# lock can be taken again by the thread that already
        /// holds it.
        /// </summary>
        private static object lockFile = new object();

        public static IStartupParameters GetDefaultParameters(IFolderService folderService)
        {
            var storage = Load(folderService);
            var lastSystemId = storage.GetValue(LAST_SYSTEM_KEY, string.Empty);
            return new StartupParameters
            {
                WideUrl = WideServiceHelper.DEFAULT_WIDE_URL,
                Language = StartupTranslator.Language,
                CultureID = CultureInfo.CurrentCulture.LCID,
                DefaultUserNames = GetRecentUsers(storage),
                DefaultSystemId = lastSystemId,
                DefaultClientId = storage.GetValue(LAST_CLIENT_KEY_PREFIX + lastSystemId, string.Empty)
            };
        }

        /// <summary>
        /// The user goes first in the list; an earlier place of the same name is dropped.
        /// </summary>
        public static void AppendRecentUser(IFolderService folderService, string username)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                return;
            }
            Update(folderService, storage =>
            {
                // The new name goes first, and Distinct keeps the first of each name ignoring
                // case, so its new spelling wins. For example, "a;b;c" plus " B " gives "B;a;c".
                // Only the first ten names are kept.
                var users = new[] { username.Trim() }.Concat(GetRecentUsers(storage))
                    .Distinct(StringComparer.OrdinalIgnoreCase).Take(MAX_RECENT_USERS);
                storage.SetValue(RECENT_USERS_KEY, string.Join(SEPARATOR.ToString(), users));
            });
        }

        public static void SetLastClientId(IFolderService folderService, string systemId, string clientId)
        {
            Update(folderService, storage => storage.SetValue(LAST_CLIENT_KEY_PREFIX + systemId, clientId));
        }

        public static void SetLastSystemId(IFolderService folderService, string systemId)
        {
            Update(folderService, storage => storage.SetValue(LAST_SYSTEM_KEY, systemId));
        }

        private static string[] GetRecentUsers(XMLKeyValueStorage storage)
        {
            return storage.GetValue(RECENT_USERS_KEY, string.Empty).Split(new[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string GetFileName(IFolderService folderService)
        {
            return Path.Combine(folderService.GetUserFolder(), FILE_NAME);
        }

        private static XMLKeyValueStorage Load(IFolderService folderService)
        {
            lock (lockFile)
            {
                var fileName = GetFileName(folderService);
                // With no file yet, the storage is empty, so the first start gets no recent users,
                // system or client.
                return File.Exists(fileName) ? new XMLKeyValueStorage(File.ReadAllText(fileName)) : new XMLKeyValueStorage();
            }
        }

        private static void Update(IFolderService folderService, Action<XMLKeyValueStorage> change)
        {
            lock (lockFile)
            {
                // The file is read, changed and written under one lock, so two updates at the same
                // time cannot undo each other's change.
                var storage = Load(folderService);
                change(storage);
                File.WriteAllText(GetFileName(folderService), storage.ToXML());
            }
        }
    }
}
