using System;

namespace QuavoZa.Communication.Net
{
	/// <summary>
	/// Summary description for NoConnectionException.
	/// </summary>
	public class NoConnectionException : Exception
	{
		/// <summary>
		/// Signals that no connection to the server could be established.
		/// </summary>
		public NoConnectionException()
		{}
		public NoConnectionException( string msg ) : base ( msg )
		{}
	}
}
