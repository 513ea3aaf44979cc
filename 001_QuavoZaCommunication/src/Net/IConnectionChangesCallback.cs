/*
 * Callbacks for connection status changes, first status resolution and address changes.
 */
namespace QuavoZa.Communication.Net
{
	public interface IConnectionChangesCallback
	{
		void ConnectionStatusChaged();
		void ConnectionStatusFirstResolved();
		void ConnectionAddressChanged();
	}
}
