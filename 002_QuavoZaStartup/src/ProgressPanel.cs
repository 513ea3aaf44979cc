/*
 * Draws a row of equal-width boxes across the control and lights one of them in the accent color.
 * A background worker moves the lit box back and forth, one step roughly every 105 ms (15 sleeps
 * of 7 ms), until it is stopped. Start builds the box list and launches the worker, and each
 * resize recomputes the box positions. The paint step, the layout and disposal share one Graphics
 * object and lock on the control itself so they don't overlap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace QuavoZa.Startup
{
    public class ProgressPanel : UserControl
    {
        /// <summary>
        /// isRunning is true while a worker loop is active. shouldBeRunning is the flag that loop
        /// polls to exit; Stop, Dispose, the finalizer and Start clear it.
        /// </summary>
        private bool
            isRunning,
            shouldBeRunning;
        /// <summary>
        /// Index of the lit box. It starts at -1, so the first upward step lights box 0.
        /// </summary>
        private int
            rectangleIndex = -1;
        private bool
            goingUp = true;
        private List<Rectangle>
            rectangles = new List<Rectangle>();

        /// <summary>
        /// Drawing surface taken from the window handle. setSize replaces it on every layout, and
        /// Dispose releases it.
        /// </summary>
        private Graphics
            g;

        /// <summary>
        /// Each tick advances one step, the same as one worker pass.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            setNextStep();
        }

        /// <summary>
        /// Moves the lit index one box in the current direction, bounces at the ends, then repaints
        /// every box. With 4 boxes the index runs 0,1,2,3,2,1,0,1. Stepping past the end gives 4,
        /// which becomes Count-2 = 2; stepping below 0 gives 1. Start enforces at least 2 boxes, so
        /// both bounce targets are valid indices.
        /// </summary>
        private void setNextStep()
        {
            lock (this)
            {
                if (rectangles.Count > 0)
                {
                    if (goingUp)
                        rectangleIndex++;
                    else
                        rectangleIndex--;
                    if (rectangleIndex >= rectangles.Count)
                    {
                        rectangleIndex = rectangles.Count - 2;
                        goingUp = false;
                    }
                    else if (rectangleIndex < 0)
                    {
                        rectangleIndex = 1;
                        goingUp = true;
                    }
                    // Every box is refilled on each step, gray except the lit one, so the
                    // previously lit box is cleared without being tracked.
                    for (int r = 0; r < rectangles.Count; r++)
                    {
                        using (var brush = new SolidBrush(r == rectangleIndex ? QuavoZa.Startup.ColorConstants.QuavoZaColor : Color.Gray))
                            g.FillRectangle(brush, rectangles[r]);
                    }
                }
            }
        }

        public ProgressPanel()
        {
            // Reading Handle creates the window handle so the Graphics object can be taken at
            // once.
            g = Graphics.FromHwnd(this.Handle);
        }

        /// <summary>
        /// Signals the worker to stop and releases the Graphics object. Each step is wrapped
        /// separately so a failure in the first doesn't skip the second.
        /// </summary>
        ~ProgressPanel()
        {
            try
            {
                shouldBeRunning = false;
            }
            catch { }
            try
            {
                g.Dispose();
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                shouldBeRunning = false;
            }
            catch { }
            try
            {
                // The lock waits for a paint step in progress.
                lock (this)
                {
                    g.Dispose();
                }
            }
            catch { }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears the run flag and blocks the calling thread, polling every 10 ms, until any
        /// previous worker has left its loop. It then rebuilds the boxes and starts a new worker. A
        /// count below 2 is raised to 2, so Start(0) draws two boxes.
        /// </summary>
        public void Start(int selectBoxCount)
        {
            shouldBeRunning = false;
            while (isRunning)
                Thread.Sleep(10);
            selectBoxCount = Math.Max(selectBoxCount, 2);
            lock (this)
            {

                // Boxes are created empty here and placed by setSize.
                rectangles.Clear();
                for (int x = 0; x < selectBoxCount; x++)
                    rectangles.Add(new Rectangle(0, 0, 0, 0));
                setSize();
            }
            shouldBeRunning = true;
            // Set here, not only in the worker, so a second Start right after waits for this one.
            isRunning = true;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerAsync();
        }


        /// <summary>
        /// Runs one step, then up to 15 sleeps of 7 ms, checking the stop flag between sleeps so
        /// Stop takes effect within about 7 ms. Any exception ends the loop quietly, and isRunning
        /// is cleared so a waiting Start can continue.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            isRunning = true;
            try
            {
                while (shouldBeRunning)
                {
                    setNextStep();
                    for (int x = 0; x < 15; x++)
                    {
                        if (!shouldBeRunning)
                            break;
                        Thread.Sleep(7);
                    }
                }
            }
            catch { }
            isRunning = false;
        }

        /// <summary>
        /// Splits the width into equal boxes with a 5-pixel gap, each at full height. For Width 200
        /// and 4 boxes: width = (200+5)/4 - 5 = 46, giving x = 0, 51, 102, 153, and the last box
        /// ends at 199. The Graphics object is disposed and taken again from the handle on every
        /// call.
        /// </summary>
        private void setSize()
        {
            lock (this)
            {
                if (g != null)
                    g.Dispose();

                if (rectangles.Count > 0)
                {
                    int dx = 5;
                    int width = ((this.Width + dx) / rectangles.Count) - dx;
                    int x = 0;
                    for (int r = 0; r < rectangles.Count; r++)
                    {
                        rectangles[r] = new Rectangle(x, 0, width, this.Height);
                        x += width + 5;
                    }
                }
                g = Graphics.FromHwnd(this.Handle);
            }
        }

        /// <summary>
        /// Resizing during the animation waits on the same lock as a paint step before laying out
        /// the boxes again.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            setSize();
        }


        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            setSize();
        }

        /// <summary>
        /// Only clears the flag. Unlike Start, it doesn't wait for the worker to finish.
        /// </summary>
        public void Stop()
        {
            shouldBeRunning = false;
        }
    }
}
