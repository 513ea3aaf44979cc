/*
 * Holds one language's phrases with a version number and converts them to and from an LZ4-wrapped
 * binary blob. The byte constructor reads exactly what ToBinary writes. The layout is a 16-byte
 * header (format tag, language, repository version), then one record per phrase: a 16-byte Guid, a
 * 4-byte length and that many UTF-8 bytes. Integers go through BitConverter, so byte order is the
 * machine's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LZ4;

namespace QuavoZa.Communication.Bumblebee.Language.Repository
{
    public class LanguageRepository
    {
        /// <summary>
        /// Format tag written at offset 0. The byte constructor rejects any blob whose tag differs,
        /// so changing the layout means changing this value.
        /// </summary>
        private const Int32 REPOSITORY_VERSION = 2;

        public long Version { get; private set; }
        public LanguageEnum Language { get; private set; }
        public IEnumerable<Phrase> Phrases { get; private set; }

        public LanguageRepository(long version, LanguageEnum lang, IEnumerable<Phrase> phrases)
        {
            Version = version;
            Language = lang;

            // A null list becomes an empty array, so Phrases is never null when ToBinary
            // enumerates it.
            if (phrases == null)
                Phrases = new Phrase[] { };
            else
                Phrases = phrases;
        }

        public LanguageRepository(byte[] data)
        {
            byte[] unwrapped = LZ4.LZ4Codec.Unwrap(data);

            Int32 repoVersion = BitConverter.ToInt32(unwrapped, 0);

            // This is checked before any other field is read, so a blob in another format fails
            // here instead of decoding wrong values.
            if (repoVersion != REPOSITORY_VERSION)
                throw new Exception("Unknown repository version");

            Language = (LanguageEnum)BitConverter.ToInt32(unwrapped, 4);
            Version = BitConverter.ToInt64(unwrapped, 8);

            int i = 16;
            List<Phrase> phrases = new List<Phrase>();

            // Records repeat until the buffer ends, so a 16-byte header-only blob yields no
            // phrases. For example, a record with a 5-byte string moves i forward by 16 + 4 + 5 =
            // 25.
            while (i < unwrapped.Length)
            {
                // Guid
                byte[] guid = new byte[16];
                Buffer.BlockCopy(unwrapped, i, guid, 0, 16);
                i += 16;

                // Data
                Int32 datalen = BitConverter.ToInt32(unwrapped, i);
                i += 4;
                phrases.Add(new Phrase(new Guid(guid), Encoding.UTF8.GetString(unwrapped, i, datalen)));
                i += datalen;
            }

            Phrases = phrases;
        }

        public byte[] ToBinary()
        {
            // Convert all phrases to byte arrays and store total length
            Tuple<Guid, byte[]>[] list = Phrases.Select(x => new Tuple<Guid, byte[]>(x.StringId, Encoding.UTF8.GetBytes(x.Value))).ToArray();

            // Calculate required buffer size 
            byte[] dataBuffer = new byte[16
                + list.Sum(x => x.Item2.Length)         // All data size
                + (16 + 4) * list.Length];              // Object header: 16=guid, 4=len

            // Mark repository version
            Buffer.BlockCopy(BitConverter.GetBytes(REPOSITORY_VERSION), 0, dataBuffer, 0, 4);

            // Store language
            Buffer.BlockCopy(BitConverter.GetBytes((Int32)Language), 0, dataBuffer, 4, 4);

            // Store version
            Buffer.BlockCopy(BitConverter.GetBytes(Version), 0, dataBuffer, 8, 8);

            // Populate buffer with actual data
            int i = 16;
            foreach (Tuple<Guid, byte[]> item in list)
            {
                // GUID
                Buffer.BlockCopy(item.Item1.ToByteArray(), 0, dataBuffer, i, 16);
                i += 16;

                // Total length
                Buffer.BlockCopy(BitConverter.GetBytes(item.Item2.Length), 0, dataBuffer, i, 4);
                i += 4;

                // Data bytes
                Buffer.BlockCopy(item.Item2, 0, dataBuffer, i, item.Item2.Length);
                i += item.Item2.Length;
            }

            // Wrap using LZ4
            byte[] wrapped = LZ4Codec.Wrap(dataBuffer, 0, Int32.MaxValue);

            return wrapped;
        }
    }
}
