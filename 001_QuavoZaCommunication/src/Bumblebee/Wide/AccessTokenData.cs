/*
 * Serializes token data to a byte array and back, so any IAccessTokenData implementation can be
 * turned into this concrete type. ToBinary packs the GUIDs and flags into one fixed block, then
 * adds the strings and metadata as separate parts joined by BinaryJoiner. FromBinary splits the
 * parts and reads them back in the same order. GetTyped uses that round trip to copy other
 * implementations.
 */
using QuavoZa.Communication.Bumblebee;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public sealed class AccessTokenData : IAccessTokenData
    {
        
        /// <summary>
        /// An instance that already is AccessTokenData is returned as is, so the caller shares it.
        /// Any other implementation is copied through ToBinary and FromBinary, which turns null
        /// metadata keys and values into empty strings.
        /// </summary>
        public static AccessTokenData GetTyped(IAccessTokenData untyped)
        {
            if (untyped is AccessTokenData)
            {
                return (AccessTokenData) untyped;
            }
            return FromBinary(ToBinary(untyped));
        }

        public string SystemId { get; set; }
        public string SystemUserId { get; set; }
        public Guid TokenID { get; set; }
        public Guid SessionKey { get; set; }
        public Guid GlobalUserID { get; set; }
        public bool AllowImpersonate { get; set; }
        public bool AllowAnyPermission { get; set; }
        public bool IsBusinessAdministrator { get; set; }
        public string WideAuthenticationToken { get; set; }
        public IEnumerable<KeyValuePair<string, string>> Metadata { get; set; }

        internal static byte[] ToBinary(IAccessTokenData tokenData)
        {
            // The fixed block is 52 bytes. Bytes 0-47 hold TokenID, SessionKey and GlobalUserID in
            // that order. Byte 48 holds AllowImpersonate, 50 AllowAnyPermission and 51
            // IsBusinessAdministrator, each as 1 or 0; byte 49 stays zero.
            byte[] basicData = new byte[16 + 16 + 16 + 1 + 1 + 1 + 1];
            Buffer.BlockCopy(tokenData.TokenID.ToByteArray(), 0, basicData, 0, 16);
            Buffer.BlockCopy(tokenData.SessionKey.ToByteArray(), 0, basicData, 16, 16);
            Buffer.BlockCopy(tokenData.GlobalUserID.ToByteArray(), 0, basicData, 32, 16);
            basicData[48] = tokenData.AllowImpersonate ? (byte)1 : (byte)0;
            basicData[50] = tokenData.AllowAnyPermission ? (byte)1 : (byte)0;
            basicData[51] = tokenData.IsBusinessAdministrator ? (byte)1 : (byte)0;

            // Part order is fixed: the block, SystemId, SystemUserId, the authentication token,
            // then alternating metadata keys and values. FromBinary reads by these positions.
            List<byte[]> parts = new List<byte[]>(3 + tokenData.Metadata.Count() * 2);
            parts.Add(basicData);
            // ASCII encoding turns characters outside ASCII into question marks, so such
            // identifiers do not come back unchanged.
            parts.Add(Encoding.ASCII.GetBytes(tokenData.SystemId));
            parts.Add(Encoding.ASCII.GetBytes(tokenData.SystemUserId));
            parts.Add(Encoding.UTF8.GetBytes(tokenData.WideAuthenticationToken));
            
            foreach (var kv in tokenData.Metadata)
            {
                parts.Add(Encoding.UTF8.GetBytes(kv.Key ?? string.Empty));
                parts.Add(Encoding.UTF8.GetBytes(kv.Value ?? string.Empty));
            }

            return BinaryJoiner.ToOneArray(parts);
        }

        private static Guid GetGuid(byte[] data, int index)
        {
            byte[] guidData = new byte[16];
            Buffer.BlockCopy(data, index, guidData, 0, 16);
            return new Guid(guidData);
        }

        internal static AccessTokenData FromBinary(byte[] data)
        {
            // Parts after the first four are read as key/value pairs; with 9 parts, (9 - 4) / 2
            // gives 2 pairs and the odd last part is ignored. A flag byte counts as true only when
            // it equals 1.
            var parts = BinaryJoiner.ToSeveralArrays(data);
            var basicData = parts[0];
            AccessTokenData tmp = new AccessTokenData()
                                      {
                                          TokenID = GetGuid(basicData, 0),
                                          SessionKey = GetGuid(basicData, 16),
                                          GlobalUserID = GetGuid(basicData, 32),
                                          AllowImpersonate = basicData[48] == 1,
                                          AllowAnyPermission = basicData[50] == 1,
                                          IsBusinessAdministrator = basicData[51] == 1,
                                          SystemId = Encoding.ASCII.GetString(parts[1]),
                                          SystemUserId = Encoding.ASCII.GetString(parts[2]),
                                          WideAuthenticationToken = Encoding.UTF8.GetString(parts[3]),
                                          Metadata = Enumerable.Range(0, (parts.Count() - 4) / 2)
                                          .Select(x => new KeyValuePair<string,string>(Encoding.UTF8.GetString(parts[4 + (x * 2)]), Encoding.UTF8.GetString(parts[4 + (x * 2) + 1]))).ToArray(),
                                      };
            return tmp;
        }
    }
}
