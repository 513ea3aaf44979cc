/*
 * Runs one shared background thread that, about every ten seconds, asks each registered connection
 * tester to check its connection. Add stores a weak reference to the tester and starts the thread
 * if none is running. Each pass first drops entries whose target is gone or reports IsDisposed.
 * When a pass finds no testers left, the thread clears its own reference and ends, and the next
 * Add starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuavoZa.Communication.Net.BinaryClientSupport
{
	internal static class BackgroundCheckConnection
	{
		/// <summary>
		/// Null whenever no loop is running; it is read and written only under the callbackObjects
		/// lock, which keeps Add and the exiting loop from both believing a thread exists.
		/// </summary>
		static Thread backgroundThread = null;
		static readonly TimeSpan BACKGROUND_CONNECTION_CHECK_SLEEP = new TimeSpan(0, 0, 10);
		/// <summary>
		/// Weak references mean being registered here does not keep a tester alive; keys come from
		/// counter, so each registration gets a distinct key.
		/// </summary>
		static Dictionary<int, WeakReference<IConnectionTester>> callbackObjects = new Dictionary<int, WeakReference<IConnectionTester>>();
		static int counter = 0;

		public static void Add(IConnectionTester connectionTester)
		{
			lock (callbackObjects)
			{
				callbackObjects.Add(counter, new WeakReference<IConnectionTester>(connectionTester));
				counter++;
			}
			ensureBackgroundStarted();
		}

		static IConnectionTester[] getConnectionTesters()
		{
			List<IConnectionTester> arr = new List<IConnectionTester>();
			lock (callbackObjects)
			{
				List<int> toRemove = new List<int>();
				foreach(int kp in callbackObjects.Keys)
				{
					IConnectionTester tgt = callbackObjects[kp].StrongTarget;
					if (tgt == null || tgt.IsDisposed)
					{
						toRemove.Add(kp);
					}
					else
					{
						arr.Add(tgt);
					}
				}
				foreach (int r in toRemove)
				{
					callbackObjects.Remove(r);
				}
			}
			return arr.ToArray();
		}

		static void ensureBackgroundStarted()
		{
			lock (callbackObjects)
			{
				if (backgroundThread == null)
				{
					backgroundThread = new Thread(backgroundLoop);
					backgroundThread.IsBackground = true;
					backgroundThread.Start();
				}
			}
		}

		static void backgroundLoop()
		{
			// With the sleep at the top of the loop, the first check runs about 11 seconds after
			// the thread starts (1 s plus 10 s).
			Thread.Sleep(1000);
			while(true)
			{
				Thread.Sleep((int)BACKGROUND_CONNECTION_CHECK_SLEEP.TotalMilliseconds);
				IConnectionTester[] carr;
				lock (callbackObjects)
				{
					// getConnectionTesters takes the same lock again, which the reentrant Monitor
					// allows; the empty check and the clearing of backgroundThread happen in one
					// locked step, so an Add arriving later sees null and starts a new thread.
					carr = getConnectionTesters();
					if (carr.Length == 0)
					{
						backgroundThread = null;
						// end background thread
						return;
					}
				}
				// Runs outside the lock, so a slow tester does not block Add or other callers
				// while the checks run.
				callConnectionTesters(carr);								
			}
		}

		private static void callConnectionTesters(IConnectionTester[] arr)
		{
			// Each call is wrapped on its own, so one tester that throws neither skips the rest
			// nor ends the background thread.
			foreach(IConnectionTester conn in arr)
			{
				try
				{
					// should be silent. some clients are not compatible with this method call and it might kill the channel
					conn.BackgroundTestConnection();
				}
				catch
				{}
				
			}
		}
	}
}
