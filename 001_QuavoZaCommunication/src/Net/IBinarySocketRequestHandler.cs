/*
 * Answers one binary request by returning the reply bytes.
 */
namespace QuavoZa.Communication.Net
{
	public interface IBinarySocketRequestHandler
	{
		byte[] ReplyToBinaryCall(byte[] requestData);
	}
}
