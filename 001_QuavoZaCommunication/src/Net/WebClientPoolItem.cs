/*
 * Wraps one WebClient that posts to a fixed URI on a BackgroundWorker, while the calling thread
 * waits for the reply or the timeout. GetRawData and GetRawString each set a new goodCall token,
 * start the worker and poll under lockLastBuffer. The worker stores its result only if the token
 * is unchanged, so a reply that arrives after a timeout or an error is dropped. Timeouts and
 * errors mark the item dead.
 */
using System;
using System.Linq;
using System.Net;
using System.Diagnostics;
using System.Threading;

namespace QuavoZa.Communication.Net
{
	public class WebClientPoolItem
	{
		internal int poolIndex;
		/// <summary>
		/// Token for the current call; it is replaced on timeout or error so the worker discards
		/// late results.
		/// </summary>
		Guid goodCall = Guid.Empty;
		internal Guid HandleID = Guid.NewGuid();
		byte[] lastBuffer = null;
		string lastString = null;
		object lockLastBuffer = new object();
		Exception lastException = null;
		Uri uri;
		/// <summary>
		/// Set on an empty binary reply, an error or a timeout; WebClientWrappingProtocolBase
		/// checks it when the item is returned.
		/// </summary>
		internal bool isDead = false;
		internal WebClient webClient;
		System.ComponentModel.BackgroundWorker bw;

		internal object LockInUse = new object();
		internal bool inUse = false;

		internal DateTime LastUsage = DateTime.MinValue;

		internal WebClientPoolItem(Uri selectUri, string selectContentType, int selectPaddingSize, bool isStatusRequest)
		{
			// This is a process-wide ServicePointManager setting, so it applies to every request
			// in the process, not just this client.
			ServicePointManager.Expect100Continue = false;
			webClient = new WebClient();
			webClient.Proxy = WebRequest.DefaultWebProxy;  // Inherit from app.exe.config
			if (webClient.Proxy != null)
			{
				// Use the very same credentials as used for the authentication towards the server
				webClient.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}
			uri = selectUri;
			webClient.Headers.Add("Content-Type", selectContentType);
			if (isStatusRequest)
			{
				webClient.Headers.Add("mm-requestType", BinaryServer.RequestTypeEnum.ServiceStateResquest.ToString());
				// Status requests carry the mm-requestType header and are given pool index 1;
				// other items keep 0.
				poolIndex = 1;
			}
			if (selectPaddingSize > 0)
			{
				webClient.Headers.Add("mm-padding", selectPaddingSize.ToString());
			}

			bw = new System.ComponentModel.BackgroundWorker();
			bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
		}

		void bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Snapshot of the token taken when the worker starts, compared before each store.
			Guid l = goodCall;
			try
			{
				if (e.Argument is byte[])
				{
					byte[] o = webClient.UploadData(uri, "POST", (byte[])e.Argument);
					// An empty reply marks the item dead, but the empty array is still stored and
					// returned to the caller.
					if (o.Length == 0)
					{
						isDead = true;
					}

					if (goodCall == l)
					{
						lock (lockLastBuffer)
						{
							lastBuffer = o;
						}
					}
				}
				else
				{
					string o = webClient.UploadString(uri, "POST", (string)e.Argument);
					if (goodCall == l)
					{
						lock (lockLastBuffer)
						{
							lastString = o;
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (goodCall == l)
				{
					lock (lockLastBuffer)
					{
						lastException = ex;
					}
				}
			}
		}

		/// <summary>
		/// Polls every millisecond, without holding the lock while it waits, until a reply, an error
		/// or the timeout. The cancelator argument is not read here.
		/// </summary>
		internal string GetRawString(string uploadString, TimeSpan timeOut, object selectSocketCancelator)
		{
			goodCall = Guid.NewGuid();
			lastString = null;
			Stopwatch sw = new Stopwatch();
			sw.Start();
			bool goon = false;
			lastException = null;
			bw.RunWorkerAsync(uploadString);
			while (sw.Elapsed < timeOut && !goon && lastException == null)
			{
				lock (lockLastBuffer)
				{
					if (lastException != null)
					{
						isDead = true;
						goodCall = Guid.NewGuid();
						throw lastException;
					}

					if (lastString == null)
					{
						// Wait gives up the lock while it waits, so the worker can store its reply.
						Monitor.Wait(lockLastBuffer, 1);
						continue;
					}
					goon = true;
				}
			}
			if (lastString != null)
			{
				return lastString;
			}
			goodCall = Guid.NewGuid();
			isDead = true;
			throw new TcpConnectTimeOutException();
		}

		internal byte[] GetRawData(byte[] buffer, TimeSpan timeOut, object selectSocketCancelator)
		{
			goodCall = Guid.NewGuid();
			lastBuffer = null;
			Stopwatch sw = new Stopwatch();
			sw.Start();
			bool goon = false;
			lastException = null;
			// An exception from starting the worker is ignored, so the wait loop below decides the
			// outcome, ending at the timeout if no reply arrives.
			try
			{
				bw.RunWorkerAsync(buffer);
			}
			catch
			{
			}
			while (sw.Elapsed < timeOut && !goon && lastException == null)
			{
				lock (lockLastBuffer)
				{
					if (lastException != null)
					{
						isDead = true;
						goodCall = Guid.NewGuid();
						throw lastException;
					}

					if (lastBuffer == null)
					{
						// Wait gives up the lock for up to 1 ms, so the worker can store its reply
						// in the meantime.
						Monitor.Wait(lockLastBuffer, 1);
						continue;
					}
					goon = true;
				}
			}
			if (lastBuffer != null)
			{
				return lastBuffer;
			}
			// On timeout the token is changed first, so a reply arriving later is not stored.
			goodCall = Guid.NewGuid();
			isDead = true;
			throw new TcpConnectTimeOutException();
		}

	}
}
