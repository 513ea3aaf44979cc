/*
 * Asks the user what to do when files can't be replaced because other QuavoZa processes hold them.
 * QueryRetryReplaceFile shows ForceCloseQuavoZaQuery modally over the stored owner window. That
 * dialog's Retry action calls the static kill method when its checkbox is ticked.
 */
namespace QuavoZa.Startup.Bumblebee.UI
{
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;

    public class FileInUseHandler
    {
        private IWin32Window _dialogOwner = null;

        public FileInUseHandler(IWin32Window dialogOwner)
        {
            _dialogOwner = dialogOwner;
        }

        /// <summary>
        /// Kills every process named "quavoza" except the current one. Returns false if any kill
        /// threw, but still tries all the rest.
        /// </summary>
        public static bool TryKillAllRunningQuavoZaInstancesButThis()
        {
            bool success = true;
            int currentId;
            using (var current = Process.GetCurrentProcess())
            {
                currentId = current.Id;
            }
            // Each returned Process is disposed by the using block whether or not Kill succeeds.
            foreach (Process p in Process.GetProcessesByName("quavoza"))
            {
                using (p)
                {
                    try
                    {
                        // Skipping the current id keeps the caller alive when it is itself named
                        // "quavoza".
                        if (p.Id != currentId)
                        {
                            p.Kill();
                        }
                    }
                    catch
                    {
                        success = false;
                    }
                }
            }
            return success;
        }

        public bool QueryRetryReplaceFile()
        {
            using ForceCloseQuavoZaQuery form = new ForceCloseQuavoZaQuery();
            form.ShowDialog(_dialogOwner);
            // WasCanceled starts true and only the dialog's Retry action clears it, so any other
            // way of closing returns false.
            return !form.WasCanceled;
        }
    }
}
