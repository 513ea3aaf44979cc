/*
 * Request shape: client id, call number, payload, execution timeout, and a type of data or echo,
 * where Unknown is zero.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network
{
    public enum NetRequestTypeEnum
    {
        Unknown = 0,
        Data = 1,
        Echo = 2
    }

    public interface IRequestData
    {
        Guid CliendId { get; }
        Int32 CallId { get; }
        Byte[] Buffer { get; }
        TimeSpan ExecutionTimeout { get; }
        NetRequestTypeEnum RequestType { get; }
    }
}
