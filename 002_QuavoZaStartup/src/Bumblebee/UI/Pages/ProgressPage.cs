/*
 * Shows a caption, a running progress line and a changing status label while a task runs. Init
 * shows each given text for five seconds inside a callback passed to
 * MainThreadCallbackBackgroundAction, then registers a UIProgressHandler listener under that run's
 * Guid. lockHandle guards handleId and stopped, which Init, Stop and updateProgressText share. A
 * run that finds stopped set, or a newer handleId, quits without registering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using QuavoZa.Communication.Bumblebee.Async;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    public partial class ProgressPage : BasePage
    {
        public ProgressPage()
        {
            InitializeComponent();
        }

        private static readonly TimeSpan SLEEP_BETWEEN_NICE_TEXTS = TimeSpan.FromSeconds(5);

        private object lockHandle = new object();
        private Guid handleId = Guid.NewGuid();
        private bool stopped = false;

        public void Init(string caption, IEnumerable<string> niceProgressText)
        {
            // Captured inside the lock so the loop compares against this run's id, not one written
            // by a later Init.
            Guid handleAtStart;

            LabelHelper.SetTextAndStyle(lblCaption, caption, LabelHelper.LabelStyleEnum.Header1);
            LabelHelper.SetTextAndStyle(lblProgress, string.Empty, LabelHelper.LabelStyleEnum.Header2);
            progressLine.ForeColor = UIConstants.QuavoZaColor;
            progressLine.Start();

            // Materialized up front, so the loop reads a fixed copy instead of enumerating the
            // caller's sequence later.
            string[] arr = niceProgressText.ToArray();

            // Replacing handleId makes any earlier Init loop still running see a mismatch and
            // quit, and its listener is removed first so only one stays registered. A stopped page
            // runs again.
            lock (lockHandle)
            {
                // Guid.Empty marks a listener that updateProgressText already removed after
                // disposal.
                if (handleId != Guid.Empty)
                {
                    try { UIProgressHandler.RemoveListener(handleId); }
                    catch { }
                }
                handleId = Guid.NewGuid();
                handleAtStart = handleId;
                stopped = false;
            }

            MainThreadCallbackBackgroundAction<bool>.Execute(() =>
            {
                foreach (string s in arr)
                {
                    updateProgressText(s);
                    // The sleep comes before the stop check, so a Stop or a new Init can take up
                    // to five seconds to be noticed.
                    Thread.Sleep(SLEEP_BETWEEN_NICE_TEXTS);
                    if (IsDisposed)
                        break;
                    lock (lockHandle)
                    {
                        if (stopped || handleAtStart != handleId)
                            return false;
                    }
                }

                if (!IsDisposed)
                {
                    // Checked once more so a run stopped during the last sleep never registers its
                    // listener.
                    lock (lockHandle)
                    {
                        if (stopped || handleAtStart != handleId)
                            return false;
                    }
                    UIProgressHandler.AddListener(handleAtStart, x => updateProgressText(x));
                }

                // Every path returns false, and the three callbacks below are empty.
                return false;
            },
            x =>
            {
            }, ex =>
            {
            }, () =>
            {
            });
        }

        /// <summary>
        /// Only sets the flag and halts the progress line. A listener that is already registered
        /// stays until disposal or the next Init.
        /// </summary>
        internal void Stop()
        {
            lock (lockHandle)
            {
                stopped = true;
            }
            progressLine.Stop();
        }

        private void updateProgressText(string text)
        {
            // A disposed page unregisters its listener so UIProgressHandler stops calling into it.
            if (IsDisposed)
            {
                lock (lockHandle)
                {
                    if (handleId != Guid.Empty)
                    {
                        try { UIProgressHandler.RemoveListener(handleId); }
                        catch { }
                        handleId = Guid.Empty;
                    }
                }
                return;
            }

            try
            {
                if (InvokeRequired)
                {
                    // Marshals the call to the UI thread and recurses, where InvokeRequired is
                    // then false.
                    Invoke((MethodInvoker)(() =>
                    {
                        updateProgressText(text);
                    }));
                    return;
                }

                lblProgress.Text = StartupTranslator.GetText(text);
                lblProgress.Refresh();
            }
            catch (ObjectDisposedException)
            {
                // The page can be disposed between the IsDisposed check and Invoke, so the same
                // cleanup runs here.
                lock (lockHandle)
                {
                    if (handleId != Guid.Empty)
                    {
                        try { UIProgressHandler.RemoveListener(handleId); }
                        catch { }
                        handleId = Guid.Empty;
                    }
                }
            }
        }
    }
}
