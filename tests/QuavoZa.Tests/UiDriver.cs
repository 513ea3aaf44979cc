using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

// WinForms under Mono takes one UI thread, and the launcher keeps some state in statics.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuavoZa.Tests
{
    /// <summary>
    /// Keeps the tests' windows on one thread, and acts on a window of type T once it is open, from
    /// a timer on the calling thread, so that a test can drive a modal dialog that the code under
    /// test shows.
    /// </summary>
    public static class UiDriver
    {
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        static UiDriver()
        {
            var thread = new Thread(() =>
            {
                foreach (var work in uiWork.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs act on the one thread that the tests' windows live on, and throws what it throws.
        /// Mono's WindowsFormsSynchronizationContext posts every callback to the thread that made
        /// the process's first control, and xunit runs a test on whatever thread it has, so a window
        /// on another thread would never get the launcher's background results.
        /// </summary>
        public static void OnUiThread(Action act)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                uiWork.Add(() =>
                {
                    try
                    {
                        act();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static void WhenOpen<T>(Func<T, bool> act) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (form != null && act(form))
                {
                    timer.Stop();
                }
            };
            timer.Start();
        }

        public static TControl Find<TControl>(Control parent) where TControl : Control
        {
            return parent.Controls.OfType<TControl>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<TControl>).FirstOrDefault(x => x != null);
        }
    }
}
