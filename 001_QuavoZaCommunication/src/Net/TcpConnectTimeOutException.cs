using System;

namespace QuavoZa.Communication.Net
{
	/// <summary>
	/// Summary description for TcpConnectTimeOutException.
	/// </summary>
	public class TcpConnectTimeOutException : Exception
	{
		/// <summary>
		/// Signals that a TCP connect did not finish within its timeout.
		/// </summary>
		public TcpConnectTimeOutException()
		{}
	}
}
