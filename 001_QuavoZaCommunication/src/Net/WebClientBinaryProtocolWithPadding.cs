/*
 * Binary web-client protocol that asks for 4096 units of padding, under the short name WCP.
 */
using System.Net;
using System.IO.Compression;
using System.Xml.Serialization;
using QuavoZa.Communication;
using QuavoZa.Communication.Net.Helpers;
using System.Security.Cryptography;
using QuavoZa.Communication.Net;

namespace QuavoZa.Communication.Net
{
		public class WebClientBinaryProtocolWithPadding : WebClientBinaryProtocolBase
	{
		#region Implementation of WebClientWrappingProtocolBase

		public override string Name
		{
			get
			{
				return "WebClient binary protocol (with padding)";
			}
		}
		
		public override string ShortName
		{
			get
			{
				return "WCP";
			}
		}

		protected override int getPaddingSize()
		{
			// Sent to the server in the mm-padding header by WebClientPoolItem.
			return 4096;
		}

		public override int EstimatedAverageOverheadRoundTripTime
		{
			// Higher than the 35 reported by the unpadded variant.
			get { return 50; }
		}
		#endregion
	}
}
