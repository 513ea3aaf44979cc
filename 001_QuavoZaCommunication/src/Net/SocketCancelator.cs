/*
 * Holds a cancel flag that several threads can set and read, each access taking the same lock.
 */
namespace QuavoZa.Communication.Net
{
	/// <summary>
	/// Summary description for SocketCancelator.
	/// </summary>
	public class SocketCancelator : ISocketCancelator
	{
		/// <summary>
		/// Guards only cancelOperation; the property's getter and setter both lock on it.
		/// </summary>
		private object lockChangevalue = new object();
        
        bool cancelOperation;
        public bool CancelOperation
        {
            get
            {
                lock (lockChangevalue)
                {
                    return cancelOperation;
                }
            }
            set
            {
                lock (lockChangevalue)
                {
                    cancelOperation = value;
                }
            }
        }
	}
}
