// Stand-in for the lz4net package (namespace LZ4), which no registry here serves. It holds only
// the two calls the library makes and hands the compression on to K4os.Compression.LZ4. The
// wrapped layout is lz4net's, since the same bytes cross the wire and sit in language cache
// files: uint32 little-endian original length, uint32 little-endian payload length, payload;
// the payload is the raw input when compression does not shrink it.
using System;
using LZ4Codec_K4os = K4os.Compression.LZ4.LZ4Codec;

namespace LZ4
{
    public static class LZ4Codec
    {
        private const int WRAP_HEADER_SIZE = 8;

        /// <summary>
        /// Compresses input[offset..offset+length) into the wrapped layout; length is clamped
        /// to what the input holds.
        /// </summary>
        public static byte[] Wrap(byte[] input, int offset, int length)
        {
            length = Math.Min(length, input.Length - offset);
            var buffer = new byte[WRAP_HEADER_SIZE + LZ4Codec_K4os.MaximumOutputSize(length)];
            int payloadLength = LZ4Codec_K4os.Encode(input, offset, length, buffer, WRAP_HEADER_SIZE, buffer.Length - WRAP_HEADER_SIZE);
            if (payloadLength <= 0 || payloadLength >= length)
            {
                payloadLength = length;
                Buffer.BlockCopy(input, offset, buffer, WRAP_HEADER_SIZE, length);
            }
            WriteUInt32(buffer, 0, length);
            WriteUInt32(buffer, 4, payloadLength);
            var result = new byte[WRAP_HEADER_SIZE + payloadLength];
            Buffer.BlockCopy(buffer, 0, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Reads the wrapped layout that starts at offset and gives back the original bytes.
        /// </summary>
        public static byte[] Unwrap(byte[] input, int offset = 0)
        {
            if (input.Length - offset < WRAP_HEADER_SIZE)
                throw new ArgumentException("Input is too short to hold a wrapped block");
            int outputLength = ReadInt32(input, offset);
            int payloadLength = ReadInt32(input, offset + 4);
            if (outputLength < 0 || payloadLength < 0 || payloadLength > input.Length - offset - WRAP_HEADER_SIZE)
                throw new ArgumentException("Input holds no valid wrapped block");
            var result = new byte[outputLength];
            if (payloadLength == outputLength)
            {
                Buffer.BlockCopy(input, offset + WRAP_HEADER_SIZE, result, 0, outputLength);
            }
            else if (LZ4Codec_K4os.Decode(input, offset + WRAP_HEADER_SIZE, payloadLength, result, 0, outputLength) != outputLength)
            {
                throw new ArgumentException("Wrapped block is corrupt");
            }
            return result;
        }

        private static void WriteUInt32(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private static int ReadInt32(byte[] buffer, int offset)
        {
            return buffer[offset] | buffer[offset + 1] << 8 | buffer[offset + 2] << 16 | buffer[offset + 3] << 24;
        }
    }
}
