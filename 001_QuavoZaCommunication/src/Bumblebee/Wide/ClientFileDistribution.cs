/*
 * Describes the files distributed for one system at a configuration time stamp, split into client,
 * debug and integration server file lists.
 */
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class ClientFileDistribution
    {
        public string SystemId { get; set; }
        public long ConfigurationTimeStamp { get; set; }
        public IEnumerable<ClientFileInfo> ClientFiles { get; set; }
        public IEnumerable<ClientFileInfo> DebugFiles { get; set; }
        public IEnumerable<ClientFileInfo> IntegrationServerFiles { get; set; }
    }
}
