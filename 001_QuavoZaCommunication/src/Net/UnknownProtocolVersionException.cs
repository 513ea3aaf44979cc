using System;

namespace QuavoZa.Communication.Net
{
	/// <summary>
	/// Summary description for UnknownProtocolVersionException.
	/// </summary>
	public class UnknownProtocolVersionException : Exception
	{
		/// <summary>
		/// Raised for a protocol version this code does not support.
		/// </summary>
		public UnknownProtocolVersionException( string msg ) : base ( msg )
		{}
	}
}
