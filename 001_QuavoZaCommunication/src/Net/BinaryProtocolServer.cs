/*
 * Builds the binary reply for a POST routed here by BinaryServer: it obtains the service state or
 * the handler's reply to the body, turns any exception into an error reply, prefixes an ASCII
 * header with version, reply type and body length, zero-pads to the requested minimum and
 * completes the request.
 */
using System;
using System.Text;

using System.Web;
using System.Runtime.Serialization.Formatters.Binary;

namespace QuavoZa.Communication.Net
{
	static internal class BinaryProtocolServer
	{

		public static void HandleRequest( BinaryServer.RequestTypeEnum requestType, int minPaddedResponseLength ,  HttpRequest selectRequest , IBinarySocketRequestHandler selectHandler , IServiceQualityAndStateHandler selectServiceQualityAndStateHandler ,  HttpResponse selectResponse , HttpContext selectCurrentContext  )
		{
			var type	= BinaryServer.ResponseTypeEnum.Data;

			selectResponse.Buffer				= true;
			selectResponse.BufferOutput			= true;
			selectResponse.ContentEncoding      = Encoding.GetEncoding(1251);
			selectResponse.ContentType		    = BinaryServer.CONTENT_TYPE_RESPONSE_BINARY;

			var body = new byte[0];
			try
			{
			    switch (requestType)
				{
				    case BinaryServer.RequestTypeEnum.ServiceStateResquest:
					    ServiceStatePacking.Pack( out body, selectServiceQualityAndStateHandler.GetServiceState(), 100 , int.Parse( BinaryServer.DATA_RESPONSE_VERSION ) ,selectServiceQualityAndStateHandler.GetServiceStateDescription() );
					    type = BinaryServer.ResponseTypeEnum.ServiceState;
					    break;
				    case BinaryServer.RequestTypeEnum.ForwardDataResquest:
					    var contentData = selectRequest.BinaryRead( selectRequest.ContentLength);
					    body = selectHandler.ReplyToBinaryCall( contentData );
					    type = BinaryServer.ResponseTypeEnum.Data;
					    break;
				}
			}
			catch (Exception e)
			{
				// The client raises this text as an error, because the reply type is Exception.
				body = System.Text.Encoding.UTF8.GetBytes( e.Message );
				type = BinaryServer.ResponseTypeEnum.Exception;
			}

			// The header is always 18 ASCII characters; e.g. a 200-byte data body gives
			// "[MM:06:0:000000C8]".
			var dataString = BinaryServer.DATA_RESPONSE_BEGINING + BinaryServer.DATA_RESPONSE_VERSION + ":" +
				(int)type + ":" +	body.Length.ToString("X").PadLeft(8,'0') + "]";
			var header = System.Text.Encoding.ASCII.GetBytes( dataString );
			// With that body and padding 1000 the array is 1000 bytes and the last 782 stay zero;
			// any padding under 218, negative included, leaves it at 218.
			var size = Math.Max( body.Length + header.Length, minPaddedResponseLength );

			var output = new byte[ size ];
			Buffer.BlockCopy( header , 0 , output , 0 , header.Length );
			Buffer.BlockCopy( body , 0 , output , header.Length, body.Length );
			selectResponse.BinaryWrite( output );

			selectCurrentContext.ApplicationInstance.CompleteRequest();

		}
	}
}
