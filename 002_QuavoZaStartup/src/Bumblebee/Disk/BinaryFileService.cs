/*
 * Keeps a system's binary folder in line with the file distribution the server reports, using a
 * common cache folder shared by all systems. EnsureFilesOnDisk fetches the file list and deletes
 * local files whose info file is missing or names a file id not in the list. It then downloads
 * missing or changed files into the cache, copies them into the binary folder with a JSON info
 * file beside each, and finally saves the whole distribution. Cache entries are keyed by file id,
 * so a file downloaded once is reused later. BeginMonitorAnnouncedFiles prefetches announced files
 * into the same cache in the background.
 */
namespace QuavoZa.Startup.Bumblebee.Disk {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using QuavoZa.Communication;
    using QuavoZa.Communication.Bumblebee;
    using QuavoZa.Communication.Bumblebee.Async;
    using QuavoZa.Communication.Bumblebee.Wide;    
    using Newtonsoft.Json;

    public static class BinaryFileService {
        /// <summary>
        /// This name ends with INFO_FILE_EXTENSION, so the delete pass in EnsureFilesOnDisk skips
        /// it along with the per-file info files.
        /// </summary>
        private const string DISTRIBUTION_FILE_NAME = "Distribution.MMInfoFile";
        /// <summary>
        /// Each GetFileData call asks for at most 1 MiB (1,048,576 bytes).
        /// </summary>
        private const uint DOWNLOAD_BATCH_SIZE = 1024 * 1024;
        private const string INFO_FILE_EXTENSION = ".MMInfoFile";

        public static EnsureFilesUpToDateResultEnum EnsureFilesOnDisk(IFolderService folderService, 
            IOwnerProcess ownerProcess, IWideFileService fileservice, string systemId, string systemFriendlyName, 
            bool includeDebugFiles, bool includeIntegrationFiles) {
            var cacheFolder = folderService.GetCommonFileCacheFolder();

            ownerProcess.InitProgressFeedback.FeedbackProgress("Get file list...");
            var clientFileDistribution = fileservice.GetClientFileDistribution(systemId);
            var files = clientFileDistribution.ClientFiles;
            // Debug and integration files are appended to the client files, so one pass handles
            // every requested set.
            if (includeDebugFiles) {
                files = files.Concat(clientFileDistribution.DebugFiles);
            }
            if (includeIntegrationFiles) {
                files = files.Concat(clientFileDistribution.IntegrationServerFiles);
            }

            // ToDictionary throws if two entries share a FileId. Lookups by id drive both the
            // delete pass and the download pass.
            var infos = files.ToDictionary(x => x.FileId, x => x);
            var binaryTargetFolder = folderService.GetSystemFolders(systemId, systemFriendlyName).BinaryFiles;
            
            // Delete files that should not be there
            var excistingPaths = from x in Directory.GetFiles(binaryTargetFolder) where !x.EndsWith(INFO_FILE_EXTENSION) select x;
            foreach (var file in excistingPaths) {
                // The first file that cannot be deleted stops the run with its result. Nothing is
                // then downloaded and the saved distribution is not rewritten.
                var deleteResult = DeleteIfNotInList(ownerProcess, infos, file);
                if (deleteResult != EnsureFilesUpToDateResultEnum.Success) {
                    return deleteResult;
                }
            }

            // Deletion runs first so stale files are gone before File.Copy, which does not
            // overwrite, puts new ones in place.
            var listToDownload = infos.Values.Where(x => MustUpdate(binaryTargetFolder, x)).ToArray();
            if (listToDownload.Any()) {
                EnsureFilesInFolder(listToDownload, binaryTargetFolder, folderService.GetCommonFileCacheFolder(), ownerProcess, systemId, fileservice);
            }

            // Save a copy of the current distribution
            WriteDistribution(folderService, systemId, systemFriendlyName, clientFileDistribution);

            return EnsureFilesUpToDateResultEnum.Success;
        }

        /// <summary>
        /// Makes up to 10 attempts that throw, 100 ms apart, giving a briefly held file about a
        /// second to be released. After a successful delete the loop returns to the existence check
        /// and returns true.
        /// </summary>
        private static bool TryDelete(string path) {
            var count = 10;
            while (count > 0) {
                if (File.Exists(path)) {
                    try {
                        File.Delete(path);
                    } catch {
                        count--;
                        Thread.Sleep(100);
                    }
                } else {
                    return true;
                }
            }

            return !File.Exists(path);
        }

        public static void WriteDistribution(IFolderService folderService, string systemId, string systemFriendlyName, ClientFileDistribution distribution) {
            var file = Path.Combine(folderService.GetSystemFolders(systemId, systemFriendlyName).BinaryFiles, DISTRIBUTION_FILE_NAME);
            var content = JsonConvert.SerializeObject(distribution, Formatting.Indented);
            File.WriteAllText(file, content);
        }

        /// <summary>
        /// Reads back the copy saved by WriteDistribution. File.ReadAllText throws if no
        /// distribution has been saved yet.
        /// </summary>
        public static ClientFileDistribution GetInstalledDistribution(IFolderService folderService, string systemId, string systemFriendlyName) {
            var file = Path.Combine(folderService.GetSystemFolders(systemId, systemFriendlyName).BinaryFiles, DISTRIBUTION_FILE_NAME);
            var content = File.ReadAllText(file);
            var distribution = JsonConvert.DeserializeObject<ClientFileDistribution>(content);
            return distribution;
        }

        /// <summary>
        /// The info file is written after the copy. A binary whose copy was cut short therefore has
        /// no info file and is deleted on the next run.
        /// </summary>
        private static void EnsureFilesInFolder(IEnumerable<ClientFileInfo> files, string targetFolder, string commonCacheFolder, IOwnerProcess ownerProcess, string systemId, IWideFileService fileservice) {
            foreach (var file in files) {
                var targetFile = CombineInFolder(targetFolder, file.FileName);
                CopyFileFromCache(file, commonCacheFolder, targetFile, ownerProcess, systemId, fileservice);
                var infoFile = GetInfoFile(targetFile);
                File.WriteAllText(infoFile, JsonConvert.SerializeObject(file, Formatting.Indented));
            }
        }

        public static IEnumerable<string> Search(IFolderService folderService, string systemId, string systemFriendlyName, string pattern) {
            var binaryTargetFolder = folderService.GetSystemFolders(systemId, systemFriendlyName).BinaryFiles;
            return Directory.GetFiles(binaryTargetFolder, pattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// A binary is deleted along with its info file when it has no info file or its recorded
        /// FileId is no longer in the list. The FileId decides, not the file name.
        /// </summary>
        private static EnsureFilesUpToDateResultEnum DeleteIfNotInList(IOwnerProcess ownerProcess, IDictionary<ulong, ClientFileInfo> list, string path) {
            var infoFile = GetInfoFile(path);

            var deleteFile = false;
            if (!File.Exists(infoFile)) {
                deleteFile = true;
            } else {
                var fileInfoFile = JsonConvert.DeserializeObject<ClientFileInfo>(File.ReadAllText(infoFile));
                if (!list.ContainsKey(fileInfoFile.FileId)) {
                    deleteFile = true;
                }
            }

            if (deleteFile) {
                ownerProcess.InitProgressFeedback.FeedbackProgress("Deleting file \"" + new FileInfo(path).Name + "\"");
                if (!TryDelete(path)) {
                    return EnsureFilesUpToDateResultEnum.FilesInUse;
                }

                if (!TryDelete(infoFile)) {
                    return EnsureFilesUpToDateResultEnum.FilesInUse;
                }
            }

            return EnsureFilesUpToDateResultEnum.Success;
        }

        private static void CopyFileFromCache(ClientFileInfo file, string commonCacheFolder, string targetFileName, IOwnerProcess ownerProcess, string systemId, IWideFileService fileservice) {
            string pathInCache;
            DownloadToCacheIfDoesNotExist(file, commonCacheFolder, ownerProcess.InitProgressFeedback, systemId, fileservice, out pathInCache);
            ownerProcess.InitProgressFeedback.FeedbackProgress("Copy \"" + file.FileName + "\" from cache");
            File.Copy(pathInCache, targetFileName);
        }

        /// <summary>
        /// Only a missing cache file triggers a download. An existing one is taken as complete,
        /// because DownloadToCache moves only finished files into place.
        /// </summary>
        public static void DownloadToCacheIfDoesNotExist(ClientFileInfo file, string commonCacheFolder, IProgressFeedback progressFeedback, string systemId, IWideFileService fileservice, out string pathInCache) {
            pathInCache = GetFileCachePath(file, commonCacheFolder);
            if (!File.Exists(pathInCache)) {
                DownloadToCache(file, commonCacheFolder, progressFeedback, systemId, fileservice);
            }
        }

        public static void DownloadToCache(ClientFileInfo file, string commonCacheFolder, IProgressFeedback progressFeedback, string systemId, IWideFileService fileservice) {
            var pathInCache = GetFileCachePath(file, commonCacheFolder);
            // Data goes to a temporary name carrying eight characters of a new GUID, so two
            // downloads of the same file do not write into one file.
            var tempPath = pathInCache + ".tmp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var currentDataPos = 0u;
            using (var stream = new FileStream(tempPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None)) {
                while (currentDataPos < file.Length) {
                    // Example: a 2,500,000 byte file is fetched as 1,048,576, then 1,048,576, then
                    // 402,848 bytes.
                    var retrieveLength = Math.Min(DOWNLOAD_BATCH_SIZE, file.Length - currentDataPos);
                    var data = fileservice.GetFileData(systemId, file.FileId, currentDataPos, retrieveLength);
                    stream.Write(data, 0, (int) retrieveLength);
                    currentDataPos += retrieveLength;
                    progressFeedback.FeedbackProgress("Downloading \"" + file.FileName + "\" " + currentDataPos + " / " + file.Length + "...");
                }

                stream.Flush();
                stream.Close();
            }

            // Ready, move into place
            var retryCount = 10;
            // Another download may already have put the file in place. It is deleted, with up to
            // 10 retries 100 ms apart, so that File.Move, which fails if the target exists, can
            // proceed.
            while (File.Exists(pathInCache) && retryCount > 0) {
                try {
                    File.Delete(pathInCache);
                } catch {
                    Thread.Sleep(100);
                    retryCount--;
                }
            }

            File.Move(tempPath, pathInCache);
        }

        /// <summary>
        /// The layout is the cache folder, then a subfolder named by FileId, then the file name.
        /// The subfolder is created on each call, so id 42 with "a.dll" gives
        /// "&lt;cache&gt;\42\a.dll".
        /// </summary>
        public static string GetFileCachePath(ClientFileInfo file, string commonCacheFolder) {
            var path = Path.Combine(commonCacheFolder, file.FileId.ToString());
            Directory.CreateDirectory(path);
            return CombineInFolder(path, file.FileName);
        }

        /// <summary>
        /// Both paths are resolved to full form, and the result must start with the folder plus a
        /// separator. A name like "..\x.dll" therefore throws, and a sibling such as "bin2" does
        /// not pass as "bin". The returned path is the plain combination, not the resolved one.
        /// </summary>
        private static string CombineInFolder(string folder, string fileName) {
            var basePath = Path.GetFullPath(folder);
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("Not a valid file name {" + fileName + "}");
            }

            return Path.Combine(folder, fileName);
        }

        private static string GetInfoFile(string file) {
            return file + INFO_FILE_EXTENSION;
        }

        /// <summary>
        /// An update is needed when the target or its info file is missing, or when the recorded
        /// FileId differs from the listed one.
        /// </summary>
        private static bool MustUpdate(string binaryFolder, ClientFileInfo info) {
            var targetFilePath = CombineInFolder(binaryFolder, info.FileName);
            if (!File.Exists(targetFilePath)) {
                return true;
            }

            var targetInfoFile = GetInfoFile(targetFilePath);
            if (!File.Exists(targetInfoFile)) {
                return true;
            }

            var infoFile = JsonConvert.DeserializeObject<ClientFileInfo>(File.ReadAllText(targetInfoFile));
            return infoFile.FileId != info.FileId;
        }

        /// <summary>
        /// The first check runs one interval after the call, the clock is polled every 2 seconds,
        /// and the loop never ends on its own. An exception from EnsureAnnouncedFilesInCache leaves
        /// the loop, and the error callback hands it to exceptionTarget.
        /// </summary>
        public static void BeginMonitorAnnouncedFiles(string commonCacheFolder, IProgressFeedback progressFeedback, string systemId, IWideFileService fileservice, TimeSpan interval, Action<Exception> exceptionTarget) {
            MainThreadCallbackBackgroundAction<bool>.Execute(delegate {
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                var nextShouldExecute = DateTime.Now.Add(interval);
                while (true) {
                    while (nextShouldExecute > DateTime.Now) {
                        Thread.Sleep(2000);
                    }

                    EnsureAnnouncedFilesInCache(commonCacheFolder, progressFeedback, systemId, fileservice);
                    nextShouldExecute = DateTime.Now.Add(interval);
                }
            }, delegate(bool notused) {
                // Nothing
            }, delegate(Exception ex) {
                exceptionTarget(ex);
            }, delegate {
                // Nothing
            });
        }

        /// <summary>
        /// Announced files are only downloaded into the common cache, not copied into any binary
        /// folder.
        /// </summary>
        public static void EnsureAnnouncedFilesInCache(string commonCacheFolder, IProgressFeedback progressFeedback, string systemId, IWideFileService fileservice) {
            var announcedFiles = fileservice.GetAnnouncedFiles(systemId);
            foreach (var file in announcedFiles) {
                string pathInCache;
                DownloadToCacheIfDoesNotExist(file, commonCacheFolder, progressFeedback, systemId, fileservice, out pathInCache);
            }
        }
    }
}
