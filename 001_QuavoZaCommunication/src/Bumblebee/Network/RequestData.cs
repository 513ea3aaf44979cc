/*
 * Holds one parsed incoming request; setters are internal, so only this assembly, for example
 * BinaryServerHelper.Receive, fills it.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network
{
	internal class RequestData : IRequestData
	{
		public Guid CliendId { get; internal set; }

		public int CallId { get; internal set; }

		public byte[] Buffer { get; internal set; }

		public TimeSpan ExecutionTimeout { get; internal set; }

		public NetRequestTypeEnum RequestType { get; internal set; }
	}
}
