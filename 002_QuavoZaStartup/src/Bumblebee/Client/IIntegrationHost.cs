/*
 * A host identified by HostID that can be started, stopped and exited.
 */
namespace QuavoZa.Startup.Bumblebee.Client
{
	public interface IIntegrationHost
	{
		string HostID { get; }
		void Start();
		void Stop();
		void Exit();
	}
}
