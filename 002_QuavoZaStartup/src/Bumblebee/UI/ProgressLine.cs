/*
 * Draws an animated stream of dots straight onto the control's window from a background thread,
 * not in a paint handler. Start sets isRunning and launches the drawing loop once. Stop clears
 * isRunning and cancels pending delayed starts, and StartWithDelay calls Start later unless it was
 * cancelled first. The loop and OnSizeChanged share the Graphics object g under lockObject.
 * Dispose or the finalizer sets isDead, which ends the loop.
 */
namespace QuavoZa.Startup.Bumblebee.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using QuavoZa.Communication.Bumblebee.Async;

    public class ProgressLine : UserControl
    {
        private bool isDead = false;
        private bool isRunning = false;
        private bool isStarted = false;
        private object lockObject = new object();
        private Graphics g;
        /// <summary>
        /// Keys are tokens of delayed starts still pending. The values are unused, and Stop clears
        /// the keys to cancel those starts.
        /// </summary>
        private Dictionary<Guid, object> DelayStartStack = new Dictionary<Guid, object>();

        public ProgressLine()
        {
        }

        ~ProgressLine()
        {
            try
            {
                lock (lockObject)
                {
                    isRunning = false;
                    isDead = true;
                }
            }
            catch
            { }
            try
            {
                g.Dispose();
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                lock (lockObject)
                {
                    isRunning = false;
                    isDead = true;
                }
            }
            catch
            { }
            try
            {
                g.Dispose();
            }
            catch
            {
            }
            base.Dispose(disposing);
        }

        private void LoopUntilDisposed()
        {
            // Maps each dot's sequence number to its current x position.
            Dictionary<int, int> pointPosByIndex = new Dictionary<int, int>();
            int seqNo = 0;
            var isDeadFunc = new Func<bool>(() =>
            {
                lock (pointPosByIndex)
                {
                    return isDead;
                }
            });
            var isRunningFunc = new Func<bool>(() =>
            {
                lock (pointPosByIndex)
                {
                    return isRunning;
                }
            });
            DateTime startTime = DateTime.Now;
            while (!isDeadFunc())
            {
                try
                {
                    // One pass is 100 ticks of 30 ms, about 3 s. While running, a dot spawns at t
                    // = 0, 7, 14, 21, 28 and 35, which is six dots per pass.
                    for (int t = 0; t < 100; t++)
                    {
                        bool running = isRunningFunc();
                        if (t % 7 == 0 && t < 40 && running)
                        {
                            seqNo++;
                            pointPosByIndex.Add(seqNo, 0);
                        }
                        lock (lockObject)
                        {
                            foreach (KeyValuePair<int, int> i in pointPosByIndex.ToArray())
                            {
                                if (i.Value > this.Width)
                                {
                                    pointPosByIndex.Remove(i.Key);
                                    continue;
                                }
                                // Each step is 3 px plus the distance from the centre divided by
                                // 25, so dots slow near the middle. With Width 200, a dot at 0
                                // moves to 7, while a dot at 100 moves to 103.
                                int point = i.Value + 3 + (int)Math.Abs((i.Value - (this.Width / 2.0)) / 25.0);
                                if (!running)
                                {
                                    // Once stopped, remaining dots jump 16 px more per tick so
                                    // they leave quickly.
                                    point += 16;
                                }
                                using (SolidBrush backBrush = new SolidBrush(this.BackColor))
                                {
                                    // Erases the previous 4 px dot by painting a slightly larger
                                    // back-colour circle over its old spot.
                                    g.FillEllipse(backBrush, i.Value - 1, 1, 6, 6);
                                }
                                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                                {
                                    g.FillEllipse(brush, point, 2, 4, 4);
                                }
                                pointPosByIndex[i.Key] = point;
                            }
                        }
                        Thread.Sleep(30);
                    }
                }
                catch
                {
                    // Errors such as g still being null are retried every 100 ms. After the loop
                    // has run 2 s, any error ends the thread.
                    if (startTime.Add(TimeSpan.FromSeconds(2)) < DateTime.Now)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            lock (lockObject)
            {
                if (g != null)
                {
                    try
                    {
                        g.Dispose();
                    }
                    catch
                    {
                    }
                }
                // Rebuilt on every resize; the lock keeps the loop from drawing with a disposed
                // Graphics.
                g = Graphics.FromHwnd(this.Handle);
                g.SmoothingMode = SmoothingMode.AntiAlias;
            }
            base.OnSizeChanged(e);
        }

        public void Start()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            lock (lockObject)
            {
                isRunning = true;
            }
            // isStarted is set once and never reset, so only one loop thread exists per control.
            // Later calls just set isRunning again.
            if (!isStarted)
            {
                isStarted = true;
                Thread bgThread = new Thread(() => LoopUntilDisposed());
                bgThread.Start();
            }
        }

        public void StartWithDelay(TimeSpan delay)
        {
            // Each call gets its own token, and the callback starts only if the token survived. A
            // Stop during the delay therefore cancels it.
            Guid startGuid = Guid.NewGuid();
            lock (lockObject)
            {
                DelayStartStack[startGuid] = null;
            }
            MainThreadCallbackBackgroundAction<bool>.Execute(() =>
            {
                Thread.Sleep(delay);
                return true;
            }, (x) =>
            {
                bool ok = false;
                lock (lockObject)
                {
                    if (DelayStartStack.ContainsKey(startGuid))
                    {
                        ok = true;
                        DelayStartStack.Remove(startGuid);
                    }
                }
                if (ok)
                {
                    this.Start();
                }
            }, (ex) =>
            { // Do nothing
            }, () =>
            { // Do nothing
            });
        }

        public void Stop()
        {
            lock (lockObject)
            {
                // The loop thread keeps going after this. It stops spawning dots and hurries off
                // existing ones until disposal.
                DelayStartStack.Clear();
                isRunning = false;
            }
        }
    }
}
