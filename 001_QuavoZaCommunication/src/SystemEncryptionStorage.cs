/*
 * Keeps a process-wide cache of Encryption objects per system key, each built from the
 * authentication key that the user handler supplies for that system. All access goes through one
 * static lock. The same lock also guards the lazy creation of the dictionary and the periodic
 * pruning of idle entries.
 */
using System;
using System.Collections.Generic;

namespace QuavoZa.Communication
{
    class SystemEncryptionStorage
    {
        private Encryption encryption;
        /// <summary>
        /// Instances are created only by GetEncryptionForSystem, which wraps the authentication key
        /// returned by GetSystemInformation.
        /// </summary>
        private SystemEncryptionStorage(string selectAuthenticationKey)
        {
            encryption = Encryption.FromAutheticationKey(selectAuthenticationKey);
        }
        private DateTime lastAccess = DateTime.MinValue;
        private static Dictionary<string, SystemEncryptionStorage> loadedStorages = null;
        private static object lockLoadedStorages = new object();

        private static DateTime lastCleanUp = DateTime.MinValue;

        public static Encryption GetEncryptionForSystem(IUserHandler selectAccountHandler, string selectSystemKey)
        {
            lock (lockLoadedStorages)
            {
                // The dictionary is created lazily inside the lock, so concurrent first calls
                // share one dictionary.
                if (loadedStorages == null)
                {
                    loadedStorages = new Dictionary<string, SystemEncryptionStorage>();
                }
                SystemEncryptionStorage dest;
                // Keys use the default ordinal, case-sensitive string comparison, and a null key
                // throws ArgumentNullException.
                if (loadedStorages.TryGetValue(selectSystemKey, out dest))
                {
                    dest.lastAccess = DateTime.Now;
                    return dest.encryption;
                }
                string authKey;
                // On a cache miss, the system key is turned into a global system ID and the
                // authentication key is fetched as an out value.
                selectAccountHandler.GetSystemInformation(selectAccountHandler.GetGlobalSystemID(selectSystemKey), out authKey);
                dest = new SystemEncryptionStorage(authKey);
                dest.lastAccess = DateTime.Now;
                loadedStorages.Add(selectSystemKey, dest);
                // Pruning runs only when more than 50 entries exist and over a minute has passed
                // since the last run, and it drops entries idle for over two minutes. The entry
                // just added has a fresh lastAccess, so it always survives. If no entries are
                // idle, the count stays above 50 and pruning is retried at most once a minute.
                if (loadedStorages.Count > 50)
                {
                    //remove entries that were not used for a while
                    if (DateTime.Now.Subtract(lastCleanUp).TotalMinutes > 1)
                    {
                        // Keys are collected first because removing from a Dictionary while
                        // enumerating it throws.
                        List<string> clean = new List<string>();
                        foreach (var itm in loadedStorages)
                        {
                            if (DateTime.Now.Subtract(itm.Value.lastAccess).TotalMinutes > 2)
                            {
                                clean.Add(itm.Key);
                            }
                        }
                        foreach (var cnt in clean)
                        {
                            loadedStorages.Remove(cnt);
                        }
                        lastCleanUp = DateTime.Now;
                    }
                }
                return dest.encryption;
            }
        }
    }
}
