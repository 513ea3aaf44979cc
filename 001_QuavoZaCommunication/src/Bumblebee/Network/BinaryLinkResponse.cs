namespace QuavoZa.Communication.Bumblebee.Network
{
	/// <summary>
	/// Binary link response object
	/// </summary>
	public class BinaryLinkResponse : IBinaryLinkResponse
	{
		/// <summary>
		/// Tells if execution was successful or how it failed.
		/// </summary>
		public BinaryLinkResponseType ResponseType { get; set; }

		/// <summary>
		/// A byte-array containing data. Only valid if ResponseType is Success.
		/// </summary>
		public byte[] Data { get; set; }

		/// <summary>
		/// Only valid if ResponseType is not Success.
		/// </summary>
		public string ErrorMessage { get; set; }
	}
}
