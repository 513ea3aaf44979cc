/*
 * Caches per-user Encryption objects keyed by user ID. Each one uses the login algorithm from
 * WideCommunicationPacking and the user's global ID as its key. A single static lock covers
 * lookup, creation and pruning, and entries that sit idle too long are dropped once the cache
 * grows past 50.
 */
using System;
using System.Collections.Generic;
using QuavoZa.Communication;

namespace QuavoZa.Communication
{
    class UserEncryptionStorage
    {
        private Encryption encryption;
        private UserEncryptionStorage(Encryption selectEncryption)
        {
            encryption = selectEncryption;
        }
        private DateTime lastAccess = DateTime.MinValue;
        private static Dictionary<Guid, UserEncryptionStorage> loadedStorages = null;
        private static object lockLoadedStorages = new object();
        
        private static DateTime lastCleanUp = DateTime.MinValue;
        
        /// <summary>
        /// Cache hits only refresh lastAccess and do not call the user handler again, so a changed
        /// global ID is picked up only after the entry has been pruned.
        /// </summary>
        internal static Encryption GetEncryptionForUser(IUserHandler selectUserHandler, Guid selectUserID)
        {
            lock (lockLoadedStorages)
            {
                if (loadedStorages == null)
                {
                    loadedStorages = new Dictionary<Guid, UserEncryptionStorage>();
                }
                UserEncryptionStorage dest;
                if (loadedStorages.TryGetValue(selectUserID, out dest))
                {
                    dest.lastAccess = DateTime.Now;
                    return dest.encryption;
                }
                Guid globalUserID;
                LanguageEnum languages;
                DateTime lastDataChange;
                bool userInactive;
                // Only globalUserID is used from this call; the other out values are read and
                // discarded.
                selectUserHandler.GetUserInformation(selectUserID, out globalUserID, out languages, out lastDataChange, out userInactive);
                // The key material is the global ID returned by the handler, while the cache
                // itself is keyed by selectUserID.
                dest = new UserEncryptionStorage(new Encryption(WideCommunicationPacking.LOGIN_ENCRYPTION_ALGORITHM, globalUserID));
                dest.lastAccess = DateTime.Now;
                loadedStorages.Add(selectUserID, dest);
                // Uses the same pruning rule as the system cache but with a 15-minute idle limit.
                // A sweep needs more than 50 entries and over a minute since the last sweep.
                if (loadedStorages.Count > 50)
                {
                    //remove entries that were not used for a while
                    if (DateTime.Now.Subtract(lastCleanUp).TotalMinutes > 1)
                    {
                        // The keys are collected before removal, since the dictionary can't be
                        // changed during a foreach.
                        List<Guid> clean = new List<Guid>();
                        foreach (var itm in loadedStorages)
                        {
                            if (DateTime.Now.Subtract(itm.Value.lastAccess).TotalMinutes > 15)
                            {
                                clean.Add(itm.Key);
                            }
                        }
                        foreach (var cnt in clean )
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
