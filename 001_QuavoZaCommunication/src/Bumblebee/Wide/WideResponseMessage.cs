/*
 * Caption and text pair returned by the user and invitation calls.
 */
using QuavoZa.Communication.Bumblebee.ServiceRelay;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	public class WideResponseMessage
	{
		public string Caption { get; set; }
		public string Text { get; set; }
	}
}
