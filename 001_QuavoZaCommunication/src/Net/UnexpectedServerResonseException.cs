using System;

namespace QuavoZa.Communication.Net
{
	/// <summary>
	/// Summary description for UnexpectedServerResonseException.
	/// </summary>
	public class UnexpectedServerResonseException : Exception
	{
		/// <summary>
		/// Raised when a reply frame or payload does not match the expected format or version.
		/// </summary>
		public UnexpectedServerResonseException(string msg) : base(msg)
		{
		}

	}
}
