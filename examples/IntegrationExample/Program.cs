/*
 * Runs three launcher features from a console, given three arguments. A console owner process
 * prints every message, progress line and error, and answers every question No. The password comes
 * from the launcher's password form. A host is loaded with it and then started, stopped and exited
 * in turn. Next, a separate access check runs for the same user and system; if it passes, the
 * user's name is fetched through a user service built from the check's result. Finally an item
 * link is built and handled.
 */
using System;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Startup;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.Startup.Bumblebee.UI;

namespace IntegrationExample
{
    /// <summary>
    /// Uses the launcher as another program would: loads a system's integration host for a user
    /// whose password it asks for, lets a user verify access to the system, and follows a
    /// quavoza: link. Arguments: the Wide url, a username and a system key.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Serves as the owner process and as all three feedback sinks. Exit does nothing, so the
        /// program ends only when Main returns.
        /// </summary>
        private class ConsoleProcess : IOwnerProcess, IMessageQuestionFeedback, IProgressFeedback, IExceptionFeedback
        {
            public Guid ClientId { get; } = Guid.NewGuid();
            public bool AllowDesktopInteraction { get { return false; } }
            public bool HostSuspended { get { return false; } }
            public IMessageQuestionFeedback InitMessageFeedback { get { return this; } }
            public IProgressFeedback InitProgressFeedback { get { return this; } }
            public IExceptionFeedback InitExceptionFeedback { get { return this; } }
            public bool BeforeStart(IStartupParameters parameters) { return true; }
            public void Exit() { }
            public void FeedbackMessage(string s) { Console.WriteLine(s); }
            /// <summary>
            /// Answering No means that any confirmation asked through this process is declined.
            /// </summary>
            public FeedbackAnswerEnum FeedbackQuestion(string s) { Console.WriteLine(s); return FeedbackAnswerEnum.No; }
            public void FeedbackProgress(string s) { Console.WriteLine("  " + s); }
            public void ExceptionFeedback(Exception ex, string header) { Console.WriteLine(header + ": " + ex.Message); }
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("IntegrationExample <wide url> <username> <system key>");
                // The exit codes are 2 for a wrong argument count, 1 when no password is given,
                // and 0 after a full run.
                return 2;
            }
            string wideUrl = args[0], username = args[1], systemKey = args[2];
            var process = new ConsoleProcess();
            var link = new BinarySocketClient();

            // Null is passed as the owner window; ok is false when the form gives back no
            // password.
            var (ok, password) = PasswordForm.GetPassword(null);
            if (!ok)
            {
                Console.WriteLine("No password given.");
                return 1;
            }

            Console.WriteLine("Loading the integration host of " + systemKey + "...");
            // The host id is fixed to "integration", and the system key from the command line goes
            // into SystemId.
            var parameters = new StartupParameters { WideUrl = wideUrl, Username = username, Password = password, SystemId = systemKey, IntegrationServiceHostId = "integration" };
            var host = StartupService.LoadIntegrationService(process, parameters, link);
            // Start, Stop and Exit are called back to back, only to run the host's lifecycle once.
            host.Start();
            host.Stop();
            host.Exit();

            Console.WriteLine("Verifying a user's access to " + systemKey + "...");
            var wideUri = WideServiceHelper.GetServicePageUri(wideUrl);
            // The username is both the one signing in and the only allowed user; status lines are
            // printed to the console.
            var access = VerifySystemAccessService.VerifyAccessToSystem(null, username, link, wideUri, new[] { username }, systemKey, process.ClientId, Console.WriteLine, process.FeedbackQuestion);
            Console.WriteLine("Access: " + access.Success);
            if (access.Success)
            {
                // Built from the same link, service uri and client id, plus the authentication
                // result from the access check.
                var userService = new WideUserServiceClient(link, wideUri, process.ClientId, access.AuthenticationResult, access);
                var user = userService.GetUserInformation(LanguageEnum.English).Result;
                Console.WriteLine("Signed in as " + user.FirstName + " " + user.LastName + " (" + access.UserAccess.SystemUserID + " in " + access.UserAccess.System.Text + ")");
            }

            // Builds a link for item 42 in the given system and passes it to the URI handler,
            // whose callback prints the item id and the system read back from the link.
            var itemLink = URI.ItemLinks.GetHyperlinkFromItemId(42, systemKey);
            Console.WriteLine("Link: " + itemLink);
            URI.HandleQuavoZaUri(itemLink, systemKey, id => Console.WriteLine("Open item " + id + " in " + URI.ItemLinks.GetSystemFromHyperlink(itemLink)));
            return 0;
        }
    }
}
