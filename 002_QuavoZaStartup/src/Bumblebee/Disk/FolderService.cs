/*
 * Builds and creates the on-disk folder layout. It starts from a root under the common application
 * data folder, then a folder per user name with " [administrator]" appended when elevated. Inside
 * that sits one folder per system, named id[friendly name], holding bin, cache and temp. Each
 * getter creates its folder before returning it. Current holds one shared instance, created on
 * first read or set once beforehand. The clear methods empty a system's folders with retries while
 * keeping the top folders.
 */
namespace QuavoZa.Startup.Bumblebee.Disk {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Principal;
    using QuavoZa.Communication;

    public class FolderService : IFolderService {
        /// <summary>
        /// GetSystemRootFolder keeps only letters, digits, space and underscore from friendly
        /// names.
        /// </summary>
        private const string GOOD_FILE_CHARS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 _";
        private const string CACHE_FOLDER_NAME = "cache";
        private const string TEMP_FOLDER_NAME = "temp";
        private const string MST_EXTENSION = "mst";
        private static object lockInstance = new object();
        private static IFolderService instance = null;

        /// <summary>
        /// The getter creates a FolderService when nothing is set. The setter throws once any
        /// instance exists, including one the getter made, so a replacement must be set before the
        /// first read.
        /// </summary>
        public static IFolderService Current { 
            get {
                lock (lockInstance) {
                    if (instance == null) {
                        instance = new FolderService();
                    }
                }

                return instance; 
            } 
            set {
                lock (lockInstance) {
                    if (instance != null) {
                        throw new Exception("Folder service cannot be changed once set");
                    }

                    instance = value; 
                }
            } 
        }

        public string GetQuavoZaRoot() {
            // The folder is created on every call and the returned path ends with a separator.
            var targetPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\QuavoZa\\Version8\\";
            Directory.CreateDirectory(targetPath);
            return targetPath;
        }

        public string GetCommonFileCacheFolder() {
            var path = Path.Combine(GetQuavoZaRoot(), "common cache");
            Directory.CreateDirectory(path);
            return path;
        }
        
        public string GetLanguageCacheFolder() {
            string path = Path.Combine(GetQuavoZaRoot(), "Languages");
            Directory.CreateDirectory(path);
            return path;
        }

        public void ClearSystemCacheFolder(string systemId, IProgressFeedback progressFeedback) {
            var user = GetUserFolder();
            var systemFolder = Path.Combine(user, systemId);

            // A system's root folder is its id followed by "[", so a sibling system whose id begins
            // with the same text does not match, and only folders named cache are cleared.
            var foldersToDelete = (from x in Directory.GetDirectories(user, "*.*", SearchOption.AllDirectories) where x.StartsWith(systemFolder + "[") && Path.GetFileName(x) == CACHE_FOLDER_NAME select x).ToArray();
            foreach (var folder in foldersToDelete) {
                clearFolder(folder, progressFeedback);
            }
        }

        public void ClearSystemFolder(string systemId, IProgressFeedback progressFeedback) {
            var user = GetUserFolder();
            var systemFolder = Path.Combine(user, systemId);

            // This matches the system's root folder and every folder beneath it, searched
            // recursively through the whole user folder. A folder already removed while its parent
            // was cleared is skipped by the existence check in clearFolder.
            var foldersToDelete = (from x in Directory.GetDirectories(user, "*.*", SearchOption.AllDirectories) where x.StartsWith(systemFolder + "[") select x).ToArray();
            foreach (var folder in foldersToDelete) {
                clearFolder(folder, progressFeedback);
            }
        }

        /// <summary>
        /// Deletes subfolders deepest first, so each folder is empty when Directory.Delete runs.
        /// The top folder itself is emptied of its files but not deleted. The whole pass is
        /// retried up to 10 times, and the last error is rethrown only if the folder still exists.
        /// </summary>
        private void clearFolder(string folder, IProgressFeedback progressFeedback) {
            if (Directory.Exists(folder)) {
                var count = 0;
                var deletedOk = false;
                Exception verySpecificException = null;
                while (!deletedOk && count < 10) {
                    try {
                        // The top folder is added to the list so its own files are deleted too.
                        var directories = Directory.GetDirectories(folder, "*.*", SearchOption.AllDirectories).Concat(new[] { folder }).ToArray();
                        // Depth is counted by separators, backslashes or, under Mono, slashes.
                        var sortedDirectories = (from x in directories orderby x.Split('\\', '/').Length descending select x).ToArray();
                        foreach (var directory in sortedDirectories) {
                            var files = Directory.GetFiles(directory);
                            foreach (var file in files) {
                                if (progressFeedback != null) {
                                    progressFeedback.FeedbackProgress("Deleting file \"" + file + "\"");
                                }

                                // A file gone since the listing is ignored. Any other error ends
                                // this pass and counts as one failed attempt.
                                try {
                                    File.Delete(file);
                                } catch (FileNotFoundException) {
                                } catch {
                                    // Exception: Handling is handled elsehwere, since this does not include it: throw;
                                    throw;
                                }
                            }

                            // The top folder is only emptied, never deleted.
                            if (directory == folder) {
                                continue;
                            }

                            if (progressFeedback != null) {
                                progressFeedback.FeedbackProgress("Deleting directory \"" + directory + "\"");
                            }

                            try {
                                Directory.Delete(directory);
                            } catch (DirectoryNotFoundException) {
                            } catch {
                                // Exception: Handling is handled elsehwere, since this does not include it: throw;
                                throw;
                            }
                        }

                        deletedOk = true;
                    } catch (Exception ex) {
                        verySpecificException = ex;
                        count = count + 1;
                    }
                }

                if (Directory.Exists(folder) && !deletedOk && verySpecificException != null) {
                    throw verySpecificException;
                }
            }
        }

        private string GetSystemRootFolder(string systemId, string friendlyName) {
            // Example: "Sales (EU)" becomes "Sales EU", giving a folder "<id>[Sales EU]". The
            // system id is used as given.
            var safeFriendlyName = new string((from x in friendlyName.ToArray() where GOOD_FILE_CHARS.Contains(x) select x).ToArray());
            return Path.Combine(GetUserFolder(), systemId + "[" + safeFriendlyName + "]");
        }

        public SystemFolders GetSystemFolders(string systemId, string friendlyName) {
            var rootFolder = GetSystemRootFolder(systemId, friendlyName);
            // Constructing SystemFolders also creates the three folders.
            return new SystemFolders(Path.Combine(rootFolder, "bin"), Path.Combine(rootFolder, CACHE_FOLDER_NAME), Path.Combine(rootFolder, TEMP_FOLDER_NAME));
        }

        public string GetUserFolder() {
            var subFolder = Environment.UserName;
            // Elevated and normal runs by the same user get separate folders, so each keeps its
            // own installed files.
            if (IsCurrentlyRunningAsAdmin()) {
                subFolder += " [administrator]";
            }

            var userFolder = Path.Combine(GetQuavoZaRoot(), subFolder);
            Directory.CreateDirectory(userFolder);
            return userFolder;
        }

        private static bool IsCurrentlyRunningAsAdmin() {
            var isAdmin = false;    
            using (var id = WindowsIdentity.GetCurrent()) {
                if (id != null) {
                    var principal = new WindowsPrincipal(id);
                    isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    principal = null;
                }
            }

            return isAdmin;
        }

        public string GetLauncherSetupFolder() {
            var mainRoot = GetQuavoZaRoot();
            var folder = Path.Combine(mainRoot, "Launcher updates");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Returns only .mst files directly in the transform folder, which is created if absent, so
        /// an empty folder yields an empty result.
        /// </summary>
        public IEnumerable<string> GetQuavoZaLauncherSetupTransformFiles() {
            var mainRoot = GetQuavoZaRoot();
            var transformFolder = Path.Combine(mainRoot, "Launcher Transform");
            Directory.CreateDirectory(transformFolder);
            return Directory.GetFiles(transformFolder, "*." + MST_EXTENSION);
        }
    }
}
