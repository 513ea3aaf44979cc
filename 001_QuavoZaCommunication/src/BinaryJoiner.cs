/*
 * Collects byte chunks and joins them into one array in ToArray. The static pair ToOneArray and
 * ToSeveralArrays writes a 4-byte BitConverter length in front of each array of a list, and splits
 * such a buffer back into the list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuavoZa.Communication
{
    public class BinaryJoiner
    {
        private List<byte[]> buffer = new List<byte[]>();

        public void Write(byte[] data)
        {
            // Keeps the caller's array by reference, so any change made to it before ToArray shows
            // up in the output.
            buffer.Add(data);
        }

        public void Write(byte[] data, int start, int length)
        {
            if ((start == 0) && (length == data.Length))
            {
                buffer.Add(data);
            }
            else
            {
                // Only a partial range is copied; a whole array is stored by reference.
                byte[] vChunk = new byte[length];
                Buffer.BlockCopy(data, start, vChunk, 0, length);
                buffer.Add(vChunk);
            }
        }
        
        public void WriteByte(byte b)
        {
            buffer.Add(new byte[]{b});
        }

        /// <summary>
        /// Sizes the result in one pass and copies in a second. The chunk list is not cleared, so
        /// later calls also include the earlier chunks.
        /// </summary>
        public byte[] ToArray()
        {
            int iTotalLength = 0;

            foreach (byte[] iCurrent in buffer)
            {
                iTotalLength += iCurrent.Length;
            }

            byte[] oJoined = new byte[iTotalLength];
            int iPosition = 0;

            foreach (byte[] iCurrent in buffer)
            {
                Buffer.BlockCopy(iCurrent, 0, oJoined, iPosition, iCurrent.Length);
                iPosition += iCurrent.Length;
            }

            return oJoined;
        }

        public static byte[] ToOneArray(List<byte[]> selectArrays)
        {
            BinaryJoiner myJoiner = new BinaryJoiner();

            foreach (byte[] array in selectArrays)
            {
                // For the arrays {0xAA} and {} the output is the length 1, then 0xAA, then the
                // length 0: nine bytes.
                myJoiner.Write(BitConverter.GetBytes(array.Length));
                myJoiner.Write(array);
            }

            return myJoiner.ToArray();
        }

        public static List<byte[]> ToSeveralArrays(byte[] data)
        {
            return ToSeveralArrays(data, 0, data.Length);
        }

        public static List<byte[]> ToSeveralArrays(byte[] data, int startIndex, int length)
        {
            List<byte[]> myRet = new List<byte[]>();

            int index = startIndex;
            // The loop runs while at least two bytes remain before startIndex + length. A single
            // trailing byte is ignored, while two or three make ToInt32 throw because it reads
            // four.
            while (index+1 < length + startIndex)
            {
                int arrayLength = BitConverter.ToInt32(data, index);
                index += 4;

                byte[] buffer = new byte[arrayLength];
                try
                {
                    Buffer.BlockCopy(data, index, buffer, 0, arrayLength);
                }
                catch
                {
                    // A length beyond the data means the data is cut short, not an empty array.
                    throw;
                }
                index += arrayLength;

                myRet.Add(buffer);
            }

            return myRet;
        }
    }

}
