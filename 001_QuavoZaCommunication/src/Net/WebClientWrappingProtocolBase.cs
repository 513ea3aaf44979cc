/*
 * Base for protocols that wrap requests in web-client calls. GetSendData and GetServiceState each
 * take a WebClientPoolItem from GetClient, hand it to the subclass's abstract method, and return
 * it in a finally block even when the call throws. Subclasses supply the content type and padding
 * size used to build each item.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Xml.Serialization;
using QuavoZa.Communication;
using QuavoZa.Communication.Net.Helpers;
using System.Security.Cryptography;
using QuavoZa.Communication.Net;

namespace QuavoZa.Communication.Net
{
	public abstract class WebClientWrappingProtocolBase : IProtocol, IDisposable
	{
		#region Implementation of IProtocol

		private Uri uri;
		/// <summary>
		/// Two dictionaries, matching the item pool indexes 0 and 1; Reset and Dispose clear them.
		/// </summary>
		Dictionary<Guid, WebClientPoolItem>[] pool;

		public WebClientWrappingProtocolBase()
		{
			pool = new Dictionary<Guid, WebClientPoolItem>[] { new Dictionary<Guid, WebClientPoolItem>(), new Dictionary<Guid, WebClientPoolItem>() };
		}

		public Uri Uri
		{
			get { return uri; }
		}

		public abstract int EstimatedAverageOverheadRoundTripTime { get; }

		/// <summary>
		/// Must be called before any request, because GetClient passes uri to every new item.
		/// </summary>
		public void Init(Uri selectUri)
		{
			this.uri = selectUri;
		}

		public byte[] GetSendData(byte[] buffer, TimeSpan timeOut, ISocketCancelator selectSocketCancelator, IFeedback initializationFeedback, long[] feedbackData)
		{
			WebClientPoolItem webClient = GetClient(false);
			try
			{
				return getSendData(webClient, buffer, timeOut, selectSocketCancelator, initializationFeedback, feedbackData);
			}
			catch
			{
				throw;
			}
			finally
			{
				ReturnWebClientPoolItem(webClient);
			}
		}
		protected abstract byte[] getSendData(WebClientPoolItem webClient, byte[] buffer, TimeSpan timeOut, ISocketCancelator selectSocketCancelator, IFeedback initializationFeedback, long[] feedbackData);


		public void GetServiceState(TimeSpan timeOut, out ServiceStateEnum serviceState, out int serviceQuality, out int protocolVersion, out string serviceStateDescription)
		{
			WebClientPoolItem webClient = GetClient(true);
			try
			{
				getServiceState(webClient, timeOut, out serviceState, out serviceQuality, out protocolVersion, out serviceStateDescription);
			}
			catch
			{
				throw;
			}
			finally
			{
				ReturnWebClientPoolItem(webClient);
			}
		}
		protected abstract void getServiceState(WebClientPoolItem webClient, TimeSpan timeOut, out ServiceStateEnum serviceState, out int serviceQuality, out int protocolVersion, out string serviceStateDescription);

		public void Reset()
		{
			lock (pool)
			{
				pool[0].Clear();
				pool[1].Clear();
			}
		}

		public abstract string Name { get; }

		public abstract string ShortName { get; }

		public bool HostConfigurationConflictFound
		{
			get { return false; }
		}
		#endregion

		#region Implementation of IDisposable

		public void Dispose()
		{
			Reset();
		}

		#endregion

		#region Pooling logic
		/// <summary>
		/// Each call constructs a fresh item with the current uri, content type and padding,
		/// already marked in use.
		/// </summary>
		internal WebClientPoolItem GetClient(bool isStatusRequest)
		{
			lock (pool)
			{
				WebClientPoolItem tcp = new WebClientPoolItem(uri, getContentType(), getPaddingSize(), isStatusRequest);
				tcp.inUse = true;
				tcp.LastUsage = DateTime.Now;
				return tcp;
			}
		}
		/// <summary>
		/// Live items are marked not in use under their own lock.
		/// </summary>
		internal void ReturnWebClientPoolItem(WebClientPoolItem item)
		{
			if (item.isDead)
			{
				lock (pool)
				{
				}
			}
			else
			{
				lock (item.LockInUse)
				{
					item.inUse = false;
				}
			}
		}
		#endregion

		protected abstract string getContentType();

		protected abstract int getPaddingSize();

		public bool IsUsingProxy()
		{
			return false;
		}
	}
}
