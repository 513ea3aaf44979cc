/*
 * XML counterpart of BinaryProtocolServer: the request body is read as ASCII text and decoded by
 * WebClientXMLProtocol, the handler's reply or the service state is wrapped in an XML document
 * built there, and that document is written as ASCII before the ASP.NET request is completed.
 * Exceptions become an error document instead of propagating.
 */
using System;
using System.Text;

using System.Web;
using System.Runtime.Serialization.Formatters.Binary;

using QuavoZa.Communication.Net.Helpers;

namespace QuavoZa.Communication.Net
{
    static internal class XMLBinaryProtocolServer
	{
		public static void HandleRequest( BinaryServer.RequestTypeEnum requestType, int minPaddedResponseLength , HttpRequest selectRequest , IBinarySocketRequestHandler selectHandler , IServiceQualityAndStateHandler selectServiceQualityAndStateHandler ,  HttpResponse selectResponse , HttpContext selectCurrentContext )
		{
			selectResponse.Buffer             = true;
			selectResponse.BufferOutput       = true;
			selectResponse.ContentEncoding    = Encoding.ASCII;
			selectResponse.ContentType        = BinaryServer.CONTENT_TYPE_RESPONSE_XML;

			var response = String.Empty;
			try
			{
			    switch (requestType)
				{
                    case BinaryServer.RequestTypeEnum.ServiceStateResquest:
						// Quality is fixed at 100 as in the binary server, but no protocol version
						// is passed.
						response = WebClientXMLProtocol.GetServiceStateResponseDocument(
							selectServiceQualityAndStateHandler.GetServiceState(),
							100, 
							selectServiceQualityAndStateHandler.GetServiceStateDescription());
						break;
					case BinaryServer.RequestTypeEnum.ForwardDataResquest:
						var contentData = WebClientXMLProtocol.GetRequestData(Encoding.ASCII.GetString(selectRequest.BinaryRead( selectRequest.ContentLength)));
                        var responseData = selectHandler.ReplyToBinaryCall( contentData );
						response = WebClientXMLProtocol.GetResponseDocument(
							responseData, 
							minPaddedResponseLength);
						break;
				}
			}
			catch (Exception e)
			{
				// The padding length is passed on for data and error replies, but not for service
				// state.
				response = WebClientXMLProtocol.GetResponseDocument(e, minPaddedResponseLength);
			}
			selectResponse.BinaryWrite(Encoding.ASCII.GetBytes(response));
			selectCurrentContext.ApplicationInstance.CompleteRequest();
		}

	}

}
