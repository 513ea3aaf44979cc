using System;

namespace QuavoZa.Communication.Net
{
	/// <summary>
	/// Summary description for ForwardServerException.
	/// </summary>
	public class ForwardServerException : Exception
	{
		/// <summary>
		/// Carries a message describing a failure on the forwarding server side.
		/// </summary>
		public ForwardServerException( string msg ) : base ( msg )
		{ }
	}
}
