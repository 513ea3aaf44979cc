/*
 * Holds a system's bin, cache and temp paths and creates all three directories in the constructor,
 * so each instance points at existing folders.
 */
namespace QuavoZa.Startup.Bumblebee.Disk {
    using System.IO;

    public class SystemFolders {
        public SystemFolders(string binaryFiles, string cache, string temp) {
            BinaryFiles = binaryFiles;
            Cache = cache;
            Temp = temp;
            Directory.CreateDirectory(BinaryFiles);
            Directory.CreateDirectory(Cache);
            Directory.CreateDirectory(Temp);
        }

        public string BinaryFiles { get; private set; }

        public string Cache { get; private set; }

        public string Temp { get; private set; }
    }
}
