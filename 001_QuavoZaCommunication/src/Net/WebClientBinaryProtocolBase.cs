/*
 * Sends a binary buffer through a pooled web client and unwraps the reply. The reply has to start
 * with a fixed-size ASCII header that gives the version, the response type and the payload length.
 * Only the declared number of bytes after the header are returned, and an exception-type reply is
 * rethrown as FormatException.
 */
using System;
using System.Text;
using System.IO.Compression;
using System.Xml.Serialization;
using QuavoZa.Communication;
using QuavoZa.Communication.Net.Helpers;
using System.Security.Cryptography;
using LZ4;
using QuavoZa.Communication.Net;

namespace QuavoZa.Communication.Net
{
	public abstract class WebClientBinaryProtocolBase : WebClientWrappingProtocolBase
	{
		#region Implementation of WebClientWrappingProtocolBase

		protected override byte[] getSendData(WebClientPoolItem webClient, byte[] buffer, TimeSpan timeOut, ISocketCancelator selectSocketCancelator, IFeedback initializationFeedback, long[] feedbackData)
		{
			byte[] rawReceived = webClient.GetRawData(buffer, timeOut, selectSocketCancelator);

			// parse data
			byte[] header = new byte["[MM:05:0:000000C8]".Length];

			// The header is 18 bytes: "[MM:" at 0–3, a two-digit version at 4–5, a one-digit
			// response type at 7, and an eight-digit hex payload length at 9–16.
			if (rawReceived.Length < header.Length)
			{
				throw new Exception("Illegal content: MM header could not be found." + Environment.NewLine + "{} {" + Encoding.ASCII.GetString(header) + ": " + BitConverter.ToString(header) + "}");
			}

			Buffer.BlockCopy(rawReceived, 0, header, 0, header.Length);

			if (Encoding.ASCII.GetString(header, 0, 4) != "[MM:")
			{
				throw new Exception("Illegal content: MM header could not be found." + Environment.NewLine + "{} {" + Encoding.ASCII.GetString(header) + ": " + BitConverter.ToString(header) + "}");
			}

			// Only version 06 is accepted.
			if (Encoding.ASCII.GetString(header, 4, 2) != "06")
			{
				throw new Exception("Illegal content: MM version is bad." + Environment.NewLine + "{} {" + Encoding.ASCII.GetString(header) + ": " + BitConverter.ToString(header) + "}");
			}

			// int.Parse throws FormatException if these fields are not digits or hex. Example: the
			// length field "0000000A" gives 10.
			BinaryServer.ResponseTypeEnum responseType = (BinaryServer.ResponseTypeEnum)int.Parse(Encoding.ASCII.GetString(header, 7, 1));
			int trueMMCallLength = int.Parse(Encoding.ASCII.GetString(header, 9, 8), System.Globalization.NumberStyles.HexNumber);

			// Bytes past the declared length, such as padding, are ignored; a length larger than
			// what arrived is rejected.
			if (trueMMCallLength < 0 || trueMMCallLength > rawReceived.Length - header.Length)
			{
				throw new Exception("Illegal content: MM length is bad." + Environment.NewLine + "{} {" + Encoding.ASCII.GetString(header) + ": " + BitConverter.ToString(header) + "}");
			}

			byte[] receivedData = new byte[trueMMCallLength];
			Buffer.BlockCopy(rawReceived, header.Length, receivedData, 0, receivedData.Length);

			// For an exception reply, the payload is the error text as UTF-8.
			if (responseType == BinaryServer.ResponseTypeEnum.Exception)
			{
				throw new FormatException(Encoding.UTF8.GetString(receivedData));
			}

			return receivedData;
		}

		protected override void getServiceState(WebClientPoolItem webClient, TimeSpan timeOut, out ServiceStateEnum serviceState, out int serviceQuality, out int protocolVersion, out string serviceStateDescription)
		{
			// A service-state request sends a fixed four-byte body through the same path, and the
			// unwrapped payload is unpacked into the state values.
			byte[] res = getSendData(webClient, new byte[] { 1, 2, 3, 4 }, timeOut, null, null, null);
			ServiceStatePacking.Unpack(res, out serviceState, out serviceQuality, out protocolVersion, out serviceStateDescription);
		}

		protected override string getContentType()
		{
			return "multipart/form-data";
		}
		#endregion
	}
}
