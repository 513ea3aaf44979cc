/*
 * Binary web-client protocol that sends requests without padding, under the short name WC.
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
	public class WebClientBinaryProtocolNoPadding : WebClientBinaryProtocolBase
	{
		#region Implementation of WebClientWrappingProtocolBase

		public override string Name
		{
			get
			{
				return "WebClient binary protocol (no padding)";
			}
		}
		
		public override string ShortName
		{
			get
			{
				return "WC";
			}
		}

		/// <summary>
		/// With 0, WebClientPoolItem adds no mm-padding header.
		/// </summary>
		protected override int getPaddingSize()
		{
			return 0;
		}

		public override int EstimatedAverageOverheadRoundTripTime
		{
			// Lower than the 50 reported by the padded variant.
			get { return 35; }
		}
		#endregion
	}
}
