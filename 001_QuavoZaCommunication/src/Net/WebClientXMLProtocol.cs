/*
 * XML-based web-client protocol: a request is sent as a base64 "request" node, and the reply
 * carries either a base64 "response" node or an "exception" node with plain text. The static
 * helpers build and parse both sides' documents, adding zero-character padding up to a size.
 * Service state travels as attributes of a "service" node. Every node is placed under, or read
 * from, the second child node of the document created by XML.NewDocument or XML.LoadDocument.
 */
using System;
using System.Net;
using System.IO.Compression;
using System.Xml.Serialization;
using QuavoZa.Communication;
using QuavoZa.Communication.Net.Helpers;
using System.Xml;
using System.Security.Cryptography;
using QuavoZa.Communication.Net;

namespace QuavoZa.Communication.Net
{
	public class WebClientXMLProtocol : WebClientWrappingProtocolBase
	{
		#region Implementation of IProtocol

		private const string NODE_KEY_VERSION = "version";
		private const string NODE_KEY_EXCEPTION = "exception";
		private const string NODE_KEY_RESPONSE = "response";
		private const string NODE_KEY_REQUEST = "request";
		private const string NODE_KEY_ENCODING = "encoding";
		private const string NODE_VALUE_ENCODING_BASE64 = "base64";
		private const string NODE_KEY_PADDING = "padding";
		private const string NODE_KEY_STATE = "state";
		private const string NODE_KEY_SERVICE = "service";
		private const string NODE_KEY_QUALITY = "quality";
		private const string NODE_KEY_DESCRIPTION = "description";

		public override string Name
		{
			get
			{
				return "WebClient XML Protocol";
			}
		}
		
		public override string ShortName
		{
			get
			{
				return "XML";
			}
		}

		/// <summary>
		/// Wraps the buffer as XML, posts it as a string through the pool item and unwraps the
		/// reply; errors from either step reach the caller.
		/// </summary>
		protected override byte[] getSendData(WebClientPoolItem webClient, byte[] buffer, TimeSpan timeOut, ISocketCancelator selectSocketCancelator, IFeedback initializationFeedback, long[] feedbackData)
		{

			string xmlRequestDocument = GetRequestDocument(buffer);
			string xmlResponseDocument = webClient.GetRawString(xmlRequestDocument, timeOut, selectSocketCancelator);
			return GetResponseData(xmlResponseDocument);
		}

		protected override void getServiceState(WebClientPoolItem webClient, TimeSpan timeOut, out ServiceStateEnum serviceState, out int serviceQuality, out int protocolVersion, out string serviceStateDescription)
		{
			// A service-state request posts an empty body; the pool item's mm-requestType header
			// marks it as a status request.
			string xmlRequestDocument = string.Empty;
			string xmlResponseDocument = webClient.GetRawString(xmlRequestDocument, timeOut, null);
			GetServiceStateResponseData(xmlResponseDocument, out serviceState, out serviceQuality, out protocolVersion, out serviceStateDescription);
		}

		protected override string getContentType()
		{
			return "text/xml";
		}

		protected override int getPaddingSize()
		{
			// Also sent as the mm-padding header by the pool item.
			return 4096;
		}

		public static string GetRequestDocument(byte[] data)
		{
			XmlDocument xml = XML.NewDocument();
			XML.AddNode(xml.ChildNodes[1], NODE_KEY_REQUEST, Convert.ToBase64String(data), new XmlAttributeKeyValuePair(NODE_KEY_ENCODING, NODE_VALUE_ENCODING_BASE64), new XmlAttributeKeyValuePair(NODE_KEY_VERSION, "06"));
			return XML.ToString(xml);
		}

		public static byte[] GetRequestData(string selectDocument)
		{
			XmlDocument xml = XML.LoadDocument(selectDocument);
			// Reads the text of the first child under the second top-level node, which
			// GetRequestDocument fills with the base64 request.
			return Convert.FromBase64String(xml.ChildNodes[1].ChildNodes[0].InnerText);
		}

		public static string GetResponseDocument(byte[] data, int selectPaddingSize)
		{
			XmlDocument xml = XML.NewDocument();
			string base64Text = Convert.ToBase64String(data);
			XML.AddNode(xml.ChildNodes[1], NODE_KEY_RESPONSE, base64Text, new XmlAttributeKeyValuePair(NODE_KEY_ENCODING, NODE_VALUE_ENCODING_BASE64), new XmlAttributeKeyValuePair(NODE_KEY_VERSION, "06"));
			// Padding fills the base64 text up to the size. Example: 3 bytes give 4 base64 chars,
			// so a size of 4096 adds 4092 '0' chars; text already at the size or longer gets no
			// padding node.
			if (base64Text.Length < selectPaddingSize)
			{
				XML.AddNode(xml.ChildNodes[1], NODE_KEY_PADDING, new string('0', selectPaddingSize - base64Text.Length));
			}
			return XML.ToString(xml);
		}

		public static string GetResponseDocument(Exception ex, int selectPaddingSize)
		{
			XmlDocument xml = XML.NewDocument();
			// The exception's full ToString text is stored as is, without base64, and padded in
			// the same way.
			string base64Text = ex.ToString();
			XML.AddNode(xml.ChildNodes[1], NODE_KEY_EXCEPTION, base64Text, new XmlAttributeKeyValuePair(NODE_KEY_VERSION, "06"));
			if (base64Text.Length < selectPaddingSize)
			{
				XML.AddNode(xml.ChildNodes[1], NODE_KEY_PADDING, new string('0', selectPaddingSize - base64Text.Length));
			}
			return XML.ToString(xml);
		}

		public static byte[] GetResponseData(string selectDocument)
		{
			XmlDocument xml = XML.LoadDocument(selectDocument);
			// The first response or exception node found in document order decides the result;
			// other nodes, such as padding, are skipped.
			foreach (XmlNode node in xml.ChildNodes[1])
			{
				if (node.Name == NODE_KEY_RESPONSE)
				{
					return Convert.FromBase64String(node.InnerText);
				}
				if (node.Name == NODE_KEY_EXCEPTION)
				{
					throw new Exception(node.InnerText);
				}
			}
			throw new Exception("Bad XML response");
		}

		public static string GetServiceStateResponseDocument(ServiceStateEnum serviceState, int serviceQuality, string serviceStateDescription)
		{
			XmlDocument xml = XML.NewDocument();
			if (serviceStateDescription == null)
			{
				serviceStateDescription = string.Empty;
			}
			XML.AddNode(xml.ChildNodes[1], NODE_KEY_SERVICE, string.Empty, new XmlAttributeKeyValuePair(NODE_KEY_STATE, serviceState.ToString()), new XmlAttributeKeyValuePair(NODE_KEY_QUALITY, serviceQuality.ToString()), new XmlAttributeKeyValuePair(NODE_KEY_DESCRIPTION, serviceStateDescription), new XmlAttributeKeyValuePair(NODE_KEY_VERSION, "06"));
			return XML.ToString(xml);
		}

		public static void GetServiceStateResponseData(string selectDocument, out ServiceStateEnum serviceState, out int serviceQuality, out int protocolVersion, out string serviceStateDescription)
		{
			XmlDocument xml = XML.LoadDocument(selectDocument);
			foreach (XmlNode node in xml.ChildNodes[1])
			{
				if (node.Name == NODE_KEY_SERVICE)
				{
					// Missing attributes fall back to an empty string, so Enum.Parse and int.Parse
					// throw when the state, quality or version is absent.
					serviceState = (ServiceStateEnum)Enum.Parse(typeof(ServiceStateEnum), XML.GetAttributeValue(node, NODE_KEY_STATE, string.Empty));
					serviceQuality = int.Parse(XML.GetAttributeValue(node, NODE_KEY_QUALITY, string.Empty));
					protocolVersion = int.Parse(XML.GetAttributeValue(node, NODE_KEY_VERSION, string.Empty));
					serviceStateDescription = XML.GetAttributeValue(node, NODE_KEY_DESCRIPTION, string.Empty);
					return;
				}
			}
			throw new Exception("Bad XML response");
		}

		public override int EstimatedAverageOverheadRoundTripTime
		{
			// Highest of the three web-client estimates (35 and 50 for the binary variants).
			get { return 100; }
		}
		#endregion
	}
}
