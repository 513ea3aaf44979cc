using System;

namespace QuavoZa.Communication.Net
{
	/// <summary>
	/// Summary description for SocketCanceledException.
	/// </summary>
	public class SocketCanceledException : Exception
	{
		/// <summary>
		/// Signals that an operation was aborted through a cancelator.
		/// </summary>
		public SocketCanceledException()
		{}
	}
}
