using System;
using System.ComponentModel;

namespace QuavoZa.Communication.Bumblebee.Async
{
	/// <summary>
	/// Runs Func on a BackgroundWorker thread. RunWorkerCompleted is raised on the
	/// SynchronizationContext that is current when Execute is called, so callbacks reach the main
	/// thread only when Execute is called from it.
	/// </summary>
	public class MainThreadCallbackBackgroundAction<T>
	{
		/// <summary>
		///		Executed a worker function in a new thread and passes the result to a callback function. The callback 
		///		function will be allocated on the main thread.
		/// </summary>
		/// <param name="func">Returns a T on execution. Executed in a thread.</param>
		/// <param name="callback">Action taken on returned data. Executed in the main thread.</param>
		public static void Execute(Func<T> func, Action<T> callback, Action<Exception> errback, Action final)
		{
			BackgroundWorker bw = new BackgroundWorker();

			ArgumentContainer<T> argumentContainer = new ArgumentContainer<T>()
			{
				Func = func,
				Callback = callback,
				Errback = errback,
				Final = final
			};

			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			bw.DoWork += new DoWorkEventHandler(bw_DoWork);
			bw.RunWorkerAsync(argumentContainer);
		}

		private static void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			ArgumentContainer<T> argumentContainer = (ArgumentContainer<T>)e.Argument;

			// Exceptions are stored rather than rethrown. Reading e.Result after DoWork has thrown
			// would itself throw, so completion always gets a container to inspect.
			try
			{
				argumentContainer.Result = argumentContainer.Func();
				e.Result = argumentContainer;
			}
			catch(Exception ex)
			{
				argumentContainer.Exception = ex;
				e.Result = argumentContainer;
			}
		}

		private static void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ArgumentContainer<T> arguments = (ArgumentContainer<T>)e.Result;

			if (arguments.Exception != null)
			{
				arguments.Errback(arguments.Exception);
			}
			else
			{
				// An exception from Callback is also passed to Errback. An exception from Errback
				// is not caught, and Final is then skipped.
				try
				{
					arguments.Callback(arguments.Result);
				}
				catch (Exception ex)
				{
					arguments.Errback(ex);
				}
			}

			// Runs after both success and failure. Errback and final must be non-null.
			arguments.Final();
		}

		/// <summary>
		/// Carries the delegates into the worker and brings the result or exception back.
		/// </summary>
		internal class ArgumentContainer<T1>
		{
			public Func<T1> Func { get; set; }
			public Action<T1> Callback { get; set; }
			public Action<Exception> Errback { get; set; }
			public Action Final { get; set; }
			public T1 Result { get; set; }
			public Exception Exception { get; set; }
		}
	}
}
