using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.WideServer;

namespace QuavoZa.Tests
{
    /// <summary>
    /// The Wide stand-in's relays in this process, on a copy of its data file whose client folder
    /// is the built stand-in client.
    /// </summary>
    public class WideFixture
    {
        public static readonly Uri WideUri = new Uri("http://127.0.0.1/wide/bumblebeeservice.aspx");

        public WideFixture()
        {
            var root = RepositoryRoot;
            ClientFolder = Path.Combine(root, "stubs", "Client", "bin");
            Folders = new TempFolderService();
            DataFile = Path.Combine(Folders.Root, "wide.json");
            var appData = Path.Combine(root, "stubs", "WideServer", "App_Data");
            var data = JObject.Parse(File.ReadAllText(Path.Combine(appData, "wide.json")));
            // The systems' folders stay where the data file names them (the client folder: ClientFolder).
            foreach (var folder in data["Systems"].Children<JObject>().Properties().Where(x => x.Name.EndsWith("Folder")))
            {
                folder.Value = Path.GetFullPath(Path.Combine(appData, (string)folder.Value));
            }
            File.WriteAllText(DataFile, data.ToString());
            Link = new InProcessLink();
            foreach (var relay in WideRelays.Create(DataFile, Path.Combine(Folders.Root, "Languages")))
            {
                Link.Add(relay);
            }
        }

        /// <summary>
        /// The checkout's folder: the first one above the test binaries that holds QuavoZa.sln.
        /// </summary>
        public static string RepositoryRoot
        {
            get
            {
                var root = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "QuavoZa.sln")))
                {
                    root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                }
                return root;
            }
        }

        public string ClientFolder { get; }
        public TempFolderService Folders { get; }
        public string DataFile { get; }
        public InProcessLink Link { get; }
    }

    /// <summary>
    /// An owner process that only records what it is told.
    /// </summary>
    public class TestOwnerProcess : IOwnerProcess, IProgressFeedback
    {
        public Guid ClientId { get; } = Guid.NewGuid();
        public bool AllowDesktopInteraction { get { return false; } }
        public IMessageQuestionFeedback InitMessageFeedback { get { return null; } }
        public IProgressFeedback InitProgressFeedback { get { return this; } }
        public IExceptionFeedback InitExceptionFeedback { get { return null; } }
        public System.Collections.Generic.List<string> Progress { get; } = new System.Collections.Generic.List<string>();
        public bool Exited { get; private set; }
        public bool HostSuspended { get { return false; } }
        public bool BeforeStart(IStartupParameters parameters) { return true; }
        public void Exit() { Exited = true; }
        public void FeedbackProgress(string s) { Progress.Add(s); }
    }
}
