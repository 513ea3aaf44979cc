/*
 * Server-side framing for the binary link over ASP.NET. Receive turns an HTTP request's method,
 * body and headers into request data and flags echo probes. WriteResponse sends a reply prefixed
 * with a 16-character ASCII header: marker, protocol version, response type and body length in
 * hex. CheckHeader and GetHeaderLength parse that same header, so all three must agree on its
 * layout, and the header names are the ones BinarySocketClient sends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;


namespace QuavoZa.Communication.Bumblebee.Network
{
    public class BinaryServerHelper
    {
        internal const string CONTENT_TYPE_HEADER = "Content-Type";
        internal const string CONTENT_TYPE_REQUEST = "multipart/form-data";
        internal const string CONTENT_TYPE_RESPONSE = "application/mm";

        private const string HEADER = "[MM";
        private const string VERSION = "07";

        public const string TIMEOUT_HEADER = "Time-out";
        public const string CLIENT_ID_HEADER = "Client-id";
        public const string CALL_ID_HEADER = "Call-id";

        internal static readonly Guid ECHO_CLIENT_ID = new Guid("C20115F3-7E8A-4D3B-8A5C-28BA17013FF5");
        private static readonly byte[] PING_DATA = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

         public const string DEFAULT_HTML_RESPONSE =
            "<!DOCTYPE html>\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n    <title>QuavoZa Binary Link Service</title>\r\n</head>\r\n<body>\r\n    <font face=\"Segoe UI\">\r\n        This page is used by the QuavoZa Binary Link Service, it cannot be called from a browser.\r\n    </font>\r\n</body>\r\n</html>\r\n";

        /// <summary>
        /// Measures the same template WriteResponse fills: 3 marker + 2 version + 2 type + 8 length
        /// + 1 bracket = 16.
        /// </summary>
        public static int GetHeaderLength()
        {
            return $"{HEADER}{VERSION}00{"00000000"}]".Length;
        }

        /// <summary>
        /// Expects at least 16 header bytes. A wrong marker or version throws; otherwise the two
        /// hex digits at offset 5 give the response type and the eight at offset 7 give the body
        /// length, so "0000012C" yields 300.
        /// </summary>
        public static void CheckHeader(byte[] headerData, out int dataSize, out BinaryLinkResponseType responseType)
        {
            if (Encoding.ASCII.GetString(headerData, 0, 3) != HEADER)
            {
                throw new Exception("Illegal content: MM header could not be found.");
            }

            if (Encoding.ASCII.GetString(headerData, 3, 2) != VERSION)
            {
                throw new Exception("Illegal content: MM version is bad.");
            }

            responseType = (BinaryLinkResponseType)byte.Parse(Encoding.ASCII.GetString(headerData, 5, 2), NumberStyles.HexNumber);
            dataSize = int.Parse(Encoding.ASCII.GetString(headerData, 7, 8), NumberStyles.HexNumber);
        }

		/// <summary>
		/// Replaces every control character except carriage return and line feed with '?', so
		/// "a\tb" becomes "a?b".
		/// </summary>
		internal static string CleanUpString(string input)
		{
			var res = new List<char>();
			foreach(var c in input.ToCharArray())
			{
				if (!char.IsControl(c) || c == '\r' || c == '\n')
				{
					res.Add(c);
				}
				else
				{
					res.Add('?');
				}
			}
			return new string(res.ToArray());
		}

		static bool IsEchoBuffer(byte[] data)
        {
            return (data.Length == 8 && PING_DATA.SequenceEqual(data));
        }

		public static IRequestData Receive(string method, byte[] data, string timeout, string clientId, string callId)
		{
			if (method.Equals("post", StringComparison.OrdinalIgnoreCase))
			{
				var requestType = NetRequestTypeEnum.Data;
				// Absent headers fall back to defaults: no client id gives Guid.Empty, no call id
				// gives 0 and no timeout gives 40 seconds; malformed values make the parses throw.
				var clientIdGuid = Guid.Parse(clientId ?? Guid.Empty.ToString());

				// A request counts as an echo if it carries the echo client id or its body is
				// exactly the eight-byte ping pattern.
				if (clientIdGuid == ECHO_CLIENT_ID || IsEchoBuffer(data))
				{
					requestType = NetRequestTypeEnum.Echo;
				}

				return new RequestData
				{
					CliendId = clientIdGuid,
					CallId = int.Parse(callId ?? "0"),
					Buffer = data,
					ExecutionTimeout = TimeSpan.FromSeconds(int.Parse(timeout ?? "40")),
					RequestType = requestType
				};
			}

			// Any method other than POST yields an empty Unknown request rather than an error.
			return new RequestData
			{
				CliendId = Guid.Empty,
				CallId = 0,
				Buffer = new byte[0],
				ExecutionTimeout = TimeSpan.FromSeconds(0),
				RequestType = NetRequestTypeEnum.Unknown
			};
		}


		public static IRequestData Receive(HttpRequest request, HttpContext context)
		{
            var method = request.RequestType;
            var data = request.BinaryRead(request.ContentLength);
            var timeout = request.Headers.Get(TIMEOUT_HEADER);
			var callId = request.Headers.Get(CALL_ID_HEADER);
			var clientId = request.Headers.Get(CLIENT_ID_HEADER);
			return Receive(method, data, timeout, clientId, callId);
		}


		public static void WriteResponse(HttpResponse response, HttpContext context, IBinaryLinkResponse responsedata)
		{
			byte[] data;

			// On failure the UTF-8 error text becomes the body, empty if the message is null; the
			// header's type field tells the reader which kind of body follows.
			if (responsedata.ResponseType == BinaryLinkResponseType.Success)
			{
				data = responsedata.Data;
			}
			else
			{
				data = Encoding.UTF8.GetBytes(responsedata.ErrorMessage ?? string.Empty);
			}

			response.Buffer = true; 
			response.BufferOutput = true; 
			response.ContentEncoding = Encoding.GetEncoding(1251);
			response.ContentType = CONTENT_TYPE_RESPONSE;

			// Type and length are upper-case hex, padded to 2 and 8 digits; type 2 with 300 bytes
			// gives "[MM07020000012C]".
			var headerString = $"{HEADER}{VERSION}{ ((byte)responsedata.ResponseType).ToString("X").PadLeft(2, '0')}{ data.Length.ToString("X").PadLeft(8, '0')}]";
            var headerData = Encoding.ASCII.GetBytes(headerString);

            var outputBinaryData = new byte[data.Length + headerData.Length];
            Buffer.BlockCopy(headerData, 0, outputBinaryData, 0, headerData.Length);
            Buffer.BlockCopy(data, 0, outputBinaryData, headerData.Length, data.Length);

            response.BinaryWrite(outputBinaryData);
            // Skips the rest of the ASP.NET pipeline once the framed body is written.
            context.ApplicationInstance.CompleteRequest();
		}
	}
}
