/*
 * Entry point for the ASP.NET side of the protocol: a POST is classified by its mm-requestType
 * header as a service-state query or data to forward, its mm-padding header gives a minimum reply
 * length capped at 32000, and its content type picks the binary or the XML writer, each of which
 * builds the reply and completes the request. Any other HTTP method gets a fixed HTML page
 * instead. The constants here also define the headers and content types that HttpProtocolClient
 * sends and parses.
 */
using System;

using System.Web;
using System.Runtime.Serialization.Formatters.Binary;

namespace QuavoZa.Communication.Net
{
	public static class BinaryServer
	{

        #region Internals
        internal enum RequestTypeEnum
        {
            ServiceStateResquest,
            ForwardDataResquest
        }

        /// <summary>
        /// The numeric values 0, 1 and 2 are written as one digit into the reply header and parsed
        /// back by the client, so reordering members changes the wire format.
        /// </summary>
        internal enum ResponseTypeEnum
        {
            Data,
            Exception,
            ServiceState
        }

        /// <summary>
        /// The reply header starts with these four characters followed by the two-digit version;
        /// HttpProtocolClient checks both before reading the body.
        /// </summary>
        internal const string DATA_RESPONSE_BEGINING = "[MM:";

        internal const string DATA_RESPONSE_VERSION = "06";

        internal const string CONTENT_TYPE_POST_BINARY = "multipart/form-data";

        internal const string CONTENT_TYPE_POST_XML = "text/xml";

        internal const string CONTENT_TYPE_RESPONSE_BINARY = "application/mm";

        internal const string CONTENT_TYPE_RESPONSE_XML = "text/xml";

        internal const string HEADER_PADDING_FLAG = "mm-padding";

        internal const string HEADER_REQUEST_TYPE = "mm-requestType";

        internal const int MAX_PADDING_SIZE = 32000;
        #endregion


        public const string DEFAULT_ILLEGAL_CALL_REPLY =
@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"" >
<head runat=""server"">
    <title>QuavoZa</title>
</head>
<body>
    <form id=""form1"" runat=""server"">
    <div>
    This page can only be invoked by QuavoZa.Communication.Net.BinarySocketClient
    </div>
    </form>
</body>
</html>
";


		public static void HandleIncomming( HttpRequest selectRequest, IBinarySocketRequestHandler selectHandler , IServiceQualityAndStateHandler selectServiceQualityAndStateHandler , IExceptionHandler selectExceptionHandler , HttpResponse selectResponse , HttpContext selectCurrentContext )
		{
            if (selectRequest.RequestType.Equals("post", StringComparison.OrdinalIgnoreCase))
            {

                var requestType = RequestTypeEnum.ForwardDataResquest;

                var requestTypeValue = selectRequest.Headers.Get(HEADER_REQUEST_TYPE);
                // The comparison is exact and case-sensitive against the enum name, so a missing
                // header (null) or any other value means a data request.
                if (RequestTypeEnum.ServiceStateResquest.ToString().Equals(requestTypeValue))
                {
                    requestType = RequestTypeEnum.ServiceStateResquest;
                }

                int minPaddedResponseLength = 0;

                var paddingString = selectRequest.Headers.Get(HEADER_PADDING_FLAG);
                // A missing or non-numeric header leaves the value 0 through TryParse, meaning no
                // padding; a larger number such as 50000 is cut to 32000.
                if (int.TryParse(paddingString, out minPaddedResponseLength))
                {
                    minPaddedResponseLength = Math.Min(minPaddedResponseLength, MAX_PADDING_SIZE);
                }

                // A POST whose content type matches neither prefix falls through, and this method
                // writes nothing.
                if (selectRequest.ContentType.StartsWith(CONTENT_TYPE_POST_BINARY, StringComparison.OrdinalIgnoreCase))
                {
                    BinaryProtocolServer.HandleRequest(
                        requestType,
                        minPaddedResponseLength,
                        selectRequest,
                        selectHandler,
                        selectServiceQualityAndStateHandler,
                        selectResponse,
                        selectCurrentContext);
                    return;
                }

                if (selectRequest.ContentType.StartsWith(CONTENT_TYPE_POST_XML, StringComparison.OrdinalIgnoreCase))
                {
                    XMLBinaryProtocolServer.HandleRequest(
                        requestType,
                        minPaddedResponseLength,
                        selectRequest,
                        selectHandler,
                        selectServiceQualityAndStateHandler,
                        selectResponse,
                        selectCurrentContext);
                    return;
                }
            }
            else
            {
                selectResponse.Write(DEFAULT_ILLEGAL_CALL_REPLY);
            }
        }

	}

}
