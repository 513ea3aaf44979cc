/*
 * Implements IFolderService under a new random folder in the temp directory, creating each named
 * folder when it is asked for. System paths are user/{id}[{name}]/bin, cache and temp, but they
 * are not created. Clearing a system deletes the user folders whose names start with the id; cache
 * clearing and setup transforms do nothing.
 */
using System.Collections.Generic;
using System.IO;
using QuavoZa.Communication;
using QuavoZa.Startup.Bumblebee.Disk;

namespace QuavoZa.Tests
{
    /// <summary>
    /// The launcher's folders under a new temporary folder.
    /// </summary>
    public class TempFolderService : IFolderService
    {
        public TempFolderService()
        {
            // GetRandomFileName gives each instance its own root. The roots are left on disk.
            Root = Path.Combine(Path.GetTempPath(), "quavoza-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(Root);
        }

        public string Root { get; }

        private string Folder(string name)
        {
            var path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public string GetQuavoZaRoot() { return Root; }
        public string GetLauncherSetupFolder() { return Folder("Launcher updates"); }
        public string GetCommonFileCacheFolder() { return Folder("common cache"); }
        public string GetLanguageCacheFolder() { return Folder("Languages"); }
        public string GetUserFolder() { return Folder("user"); }

        public SystemFolders GetSystemFolders(string systemId, string friendlyName)
        {
            // For example, ("CD5678", "Contoso Mill") gives {Root}/user/CD5678[Contoso Mill]/bin.
            var root = Path.Combine(GetUserFolder(), systemId + "[" + friendlyName + "]");
            return new SystemFolders(Path.Combine(root, "bin"), Path.Combine(root, "cache"), Path.Combine(root, "temp"));
        }

        public void ClearSystemFolder(string systemId, IProgressFeedback progressFeedback)
        {
            foreach (var folder in Directory.GetDirectories(GetUserFolder(), systemId + "*"))
            {
                Directory.Delete(folder, true);
            }
        }

        public void ClearSystemCacheFolder(string systemId, IProgressFeedback progressFeedback) { }
        public IEnumerable<string> GetQuavoZaLauncherSetupTransformFiles() { return new string[0]; }
    }
}
