/*
 * Wraps a failed binary link response in an exception whose message is the response's error text,
 * keeping the whole response for callers to inspect.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network
{
	public class BinaryLinkFailException : Exception
	{
		public BinaryLinkFailException(IBinaryLinkResponse response)
			: base(response.ErrorMessage)
		{
            BinaryLinkResponse = response;
		}

		public IBinaryLinkResponse BinaryLinkResponse { get; private set; }

		public override string ToString()
		{
			return "Network problems: " + BinaryLinkResponse.ResponseType + System.Environment.NewLine + BinaryLinkResponse.ErrorMessage;
		}
	}
}
