/*
 * Computes a 64-bit checksum of a file or a byte array from the first 8 bytes of MD5 digests.
 * Content under 10 MiB is hashed whole. Larger content is read in 512 KiB blocks whose digests are
 * XORed together, so a 12 MiB input yields 24 digests.
 */
using System;
using System.Linq;
using System.IO;

namespace QuavoZa.Communication
{
    public class MMInfoFile
    {
        private const long MAX_LENGTH_FOR_SIMPLE_FILE_CHECKSUM = 10485760 ; // 10*1024*1024
        private const int BLOCK_SIZE = 512 * 1024; // 512 K

        public static ulong GetFileChecksum(string selectFileName)
        {
            long myLength = new FileInfo(selectFileName).Length;
            // The test is strictly below the limit, so a file of exactly 10485760 bytes takes the
            // block path.
            if (myLength < MAX_LENGTH_FOR_SIMPLE_FILE_CHECKSUM)
            {
                byte[] myContent = File.ReadAllBytes(selectFileName);
                // Guid(byte[]) and ToByteArray round-trip the digest bytes, so this takes the
                // digest's first 8 bytes.
                return (BitConverter.ToUInt64(Encryption.GetChecksum(myContent).ToByteArray(), 0));
            }
            else
            {
                long myCounter = 0;
                byte[] myBlock = new byte[BLOCK_SIZE];

                ulong myChecksum = 0;
                using (FileStream myReadStream = new FileStream(selectFileName, FileMode.Open, FileAccess.Read))
                {
                    while (myCounter < myLength)
                    {
                        int myNowRead = Convert.ToInt32(Math.Min(myLength - myCounter, myBlock.Length));
                        myReadStream.Read(myBlock, 0, myNowRead);
                        myCounter += Convert.ToInt64(myNowRead);
                        // The whole block buffer is hashed each time, so a short final block is
                        // hashed together with bytes left from the previous block.
                        myChecksum = myChecksum ^ (BitConverter.ToUInt64(Encryption.GetChecksum(myBlock).ToByteArray(), 0));
                    }
                }

                return myChecksum;
            }          
        }

        public static ulong GetFileChecksum(byte[] fileContent)
        {
            if (fileContent.Length < MAX_LENGTH_FOR_SIMPLE_FILE_CHECKSUM)
            {
                return (BitConverter.ToUInt64(Encryption.GetChecksum(fileContent).ToByteArray(), 0));
            }
            else
            {
                long myCounter = 0;
                byte[] myBlock = new byte[BLOCK_SIZE];

                ulong myChecksum = 0;
                using (MemoryStream myReadStream = new MemoryStream(fileContent))
                {
                    while (myCounter < fileContent.Length)
                    {
                        int myNowRead = Convert.ToInt32(Math.Min(fileContent.Length - myCounter, myBlock.Length));
                        myReadStream.Read(myBlock, 0, myNowRead);
                        myCounter += Convert.ToInt64(myNowRead);
                        // Follows the file overload block by block, including hashing the full
                        // buffer for a short last block.
                        myChecksum = myChecksum ^ (BitConverter.ToUInt64(Encryption.GetChecksum(myBlock).ToByteArray(), 0));
                    }
                }

                return myChecksum;
            }
        }
    }
}
