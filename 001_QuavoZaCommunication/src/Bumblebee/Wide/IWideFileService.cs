using System;
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    /// <summary>
    /// File ids are UInt64. GetFileData start and length are UInt32, so a slice cannot start past
    /// 4294967295 bytes.
    /// </summary>
    public interface IWideFileService
    {
        /// <summary>
        /// Only this member wraps its result in TryResult.
        /// </summary>
        TryResult<IEnumerable<UInt64>> GetAllSupportedFileIds();
        ClientFileDistribution GetClientFileDistribution(string systemId);

        /// <summary>
        /// Get a slice of a file
        /// </summary>
        /// <param name="start">Position to start returning data</param>
        /// <param name="length">Length of data to return</param>
        byte[] GetFileData(string systemId, UInt64 fileId, UInt32 start, UInt32 length);
        IEnumerable<ClientFileInfo> GetAnnouncedFiles(string systemId);
    }
}
