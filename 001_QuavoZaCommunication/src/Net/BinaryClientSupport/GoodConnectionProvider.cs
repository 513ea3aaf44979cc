/*
 * Keeps track of which of several protocols currently reaches the server and reports changes
 * through a callback handler. The constructor shuffles the protocols, wraps each in a
 * StatusCheckingConnection, assumes the first one is good, checks it on a BackgroundWorker, and
 * registers with BackgroundCheckConnection for repeated checks. findBetterProtocol picks a new
 * bestIndex, and updateStatusAndNotifyIfchanged compares it with lastGoodIndex to derive status
 * and to decide which callbacks to fire. Shared state is guarded by lock(this), and callbacks run
 * outside that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace QuavoZa.Communication.Net.BinaryClientSupport
{
	/// <summary>
	/// Maintains the connection status by auto chekcing the connection status at all possible Uri shemas and configurations 
	/// </summary>
	internal class GoodConnectionProvider : IConnectionTester, IDisposable, IConnectionLostTimeProvider
	{
	
		/// <summary>
		/// Indexed by bestIndex and lastGoodIndex, so its order must stay stable between a search
		/// and the use of the index.
		/// </summary>
		private StatusCheckingConnection[] possibleConnections;

		/// <summary>
		/// Stores a weak reference to the callback method to prevent orphaned connections
		/// </summary>
		private ConnectionStatusChangedCallbackHandler connectionStatusCallbackhandler;

		#region Creation support
		public GoodConnectionProvider(IProtocol[] protocols, ConnectionStatusChangedCallbackHandler connectionStatusCallback, IFeedback feedback)
		{
			IsDisposed = false;
			possibleConnections = new StatusCheckingConnection[protocols.Length];
			FeedbackHandler.SetProgress(feedback, "will shuffle protocols");

			// Random order per instance; findBetterProtocol scans this array from index 0, so the
			// order decides which online protocol wins the search.
			IProtocol[] shuffledProtocols = protocols.OrderBy(x => Guid.NewGuid()).ToArray();

			for (int loop = 0; loop < shuffledProtocols.Length; loop++)
			{
				FeedbackHandler.SetProgress(feedback, "will create status checking connection for {" + shuffledProtocols[loop].Uri.ToString() +"}");
				possibleConnections[loop] = new StatusCheckingConnection(shuffledProtocols[loop]);
				FeedbackHandler.SetProgress(feedback, "Connection created");
			}

			FeedbackHandler.SetProgress(feedback, "will init background initialization");

			// Starts at the first shuffled entry while lastGoodIndex is still null, so the first
			// update reports Connected and a best-protocol change if that entry turns out to be
			// online.
			bestIndex = 0;

			connectionStatusCallbackhandler = connectionStatusCallback;

			// The first check runs off the constructor's thread, so the constructor returns before
			// any status is known.
			BackgroundWorker bw = new BackgroundWorker();
			bw.DoWork += initInBackground_DoWork;
			bw.RunWorkerAsync();

			FeedbackHandler.SetProgress(feedback, "will add to background checking");
			BackgroundCheckConnection.Add(this);
			FeedbackHandler.SetProgress(feedback, "Connection provider created");

		}

		void initInBackground_DoWork(object sender, DoWorkEventArgs e)
		{
			lock (this)
			{
				if (!isCurrentProtocolOnline())
				{
					findBetterProtocol();
				}
				else
				{
					updateStatusAndNotifyIfchanged();
				}
			}
		}

		public void Reset()
		{
			lock (this)
			{
				// Rebuilt in the same order as before, so bestIndex keeps pointing at the same
				// protocol.
				List<StatusCheckingConnection> newlist = new List<StatusCheckingConnection>();
				foreach(StatusCheckingConnection conn in possibleConnections)
				{
					conn.Protocol.Reset();
					newlist.Add(new StatusCheckingConnection(conn.Protocol));
				}
				possibleConnections = newlist.ToArray();
			}
		}
		#endregion

		#region IConnectionTesterModel Members

		public void TryConnect()
		{
			lock (this)
			{
				// Already connected: nothing to search for. Otherwise a full search runs while the
				// lock is held.
				if (status == ConnectionStatusEnum.Connected)
				{
					return;
				}
				findBetterProtocol();
			}
		}

		public bool TryGetGoodProtocol(out IProtocol protocol)
		{
			lock (this)
			{
				if (bestIndex.HasValue)
				{
					protocol = possibleConnections[bestIndex.Value].Protocol;
					return true;
				}
			}
			protocol = null;
			return false; 
		}
		#endregion

		#region actions

		/// <summary>
		/// Status is only updated while a handler is set. Only going from no index to an index, or
		/// back, changes status. Example: lastGoodIndex null and bestIndex 2 sets Connected and
		/// fires both callbacks; lastGoodIndex 1 and bestIndex 2 fires only the best-protocol
		/// callback.
		/// </summary>
		private void updateStatusAndNotifyIfchanged()
		{
			if (connectionStatusCallbackhandler != null)
			{
				bool statusChanged = false;
				bool bestProtocolchanged = false;
				
				lock (this)
				{
					if (lastGoodIndex.HasValue!= bestIndex.HasValue)
					{
						statusChanged= true;
						bestProtocolchanged = true;
						if (bestIndex.HasValue)
						{
							status = ConnectionStatusEnum.Connected;
						}
						else
						{
							status = ConnectionStatusEnum.NoConnection;
							// The time of losing the connection is recorded here and read later by
							// GetConnectionLostTime.
							lastStatusSetAwayFromConnected = DateTime.Now;
						}
					}
					else if (lastGoodIndex.HasValue && bestIndex.HasValue && lastGoodIndex.Value !=bestIndex.Value)
					{
						bestProtocolchanged = true;
					}
					lastGoodIndex = bestIndex;
				}

				// The flags are captured under the lock, but the handler is called after it is
				// released.
				if (statusChanged)
				{
					connectionStatusCallbackhandler.sendStatusChange();
				}
				
				if(bestProtocolchanged)
				{
					connectionStatusCallbackhandler.sendBestProtocolChanges();
				}
				
			}
		}

		/// <summary>
		/// Tries every other connection first and falls back to the current one only if none of
		/// them is online. If nothing is online, bestIndex is cleared and the status becomes
		/// NoConnection.
		/// </summary>
		private void findBetterProtocol()
		{
			// -1 means there is no current protocol, so the loop below tests every entry.
			int curIndex = -1;
			lock (this)
			{
				if (bestIndex.HasValue)
				{
					curIndex = bestIndex.Value;
				}
			}

			// The first online connection other than the current one, scanning upward from index
			// 0, becomes the best. The current one is tested only after all the others fail.
			for (int loop = 0; loop < possibleConnections.Length; loop++)
			{
				if (loop != curIndex &&
					possibleConnections[loop].IsOnline())
				{
					lock (this)
					{
						bestIndex = loop;
					}
					updateStatusAndNotifyIfchanged();
					return;
				}
			}

			// it is important not to change to a slower protocol only because the more quiqkly selected protocol dont work anymore
			if (curIndex != -1 &&
				possibleConnections[curIndex].IsOnline())
			{
				lock (this)
				{
					bestIndex = curIndex;
				}
				updateStatusAndNotifyIfchanged();
				return;
			}

			// Nothing answered, so the index is cleared, which switches status to NoConnection if
			// it was set before.
			lock (this)
			{
				bestIndex = null;
			}
			updateStatusAndNotifyIfchanged();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Current index of the best connection
		/// </summary>
		int? bestIndex = 0;
		private int? lastGoodIndex = null;

		volatile private ConnectionStatusEnum status;
		public ConnectionStatusEnum Status
		{
			get { return status; }
		}

		private DateTime lastStatusSetAwayFromConnected = DateTime.MinValue;

		/// <summary>
		/// A quick volatile read answers the common connected case without taking the lock, and the
		/// check is repeated under the lock. If no drop was ever recorded, the start time is
		/// DateTime.MinValue and the span is very large.
		/// </summary>
		public TimeSpan? GetConnectionLostTime()
		{
			if (this.status == ConnectionStatusEnum.Connected)
			{
				return default(TimeSpan?);
			}

			lock (this)
			{
				if (this.status == ConnectionStatusEnum.Connected)
				{
					return default(TimeSpan?);
				}
				else
				{
					return DateTime.Now.Subtract(lastStatusSetAwayFromConnected);
				}
			}
			
		}
		#endregion

		#region checking channels
		private bool isCurrentProtocolOnline()
		{
			StatusCheckingConnection sc;
			lock (this)
			{
				if (!bestIndex.HasValue)
				{
					return false;
				}
				sc = possibleConnections[bestIndex.Value];
			}
			return sc.IsOnline();
		}
		#endregion

		#region IConnectionTester Members

		/// <summary>
		/// Invoked by BackgroundCheckConnection on each pass; it searches only when the current
		/// protocol fails its check.
		/// </summary>
		public void BackgroundTestConnection()
		{
			if (!isCurrentProtocolOnline())
			{
				findBetterProtocol();
			}
		}

		#endregion

		#region IDisposable Members

		public bool IsDisposed
		{
			get;
			private set;
		}

		/// <summary>
		/// Only sets the flag; BackgroundCheckConnection drops this instance on its next pass.
		/// Nothing else is released.
		/// </summary>
		public void Dispose()
		{
			IsDisposed = true;
		}

		#endregion
	}
}
