/*
 * Describes a software configuration as an ID, a key name and a list of file entries, and turns it
 * into bytes and back through BinaryJoiner. ToBinary writes the ID, the UTF-8 name and a nested
 * joined list of per-file blobs, and the byte[] constructor reads the same three parts in that
 * order. Equality and hashing are both built on that binary form. The nested FileDetail type
 * supplies per-file encoding and an order-free comparison of file lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using QuavoZa.Communication;

namespace QuavoZa.Communication
{
    public class SoftwareConfigurationInformation
    {
        //on this ID there are packages that are uploaded as soon as possible and are believed to work flawless
        public static readonly Guid SOFTWARE_CONFIG_LATEST_PUBLIC = new Guid("FFC348A0-2356-4B59-91EF-DFDEB94C2ED5");

        //on this ID there are packages that are uploaded as soon as possible but are believed to work only in most cases
        public static readonly Guid SOFTWARE_CONFIG_BLEEDING_EDGE = new Guid("55852F54-0E04-48A4-9EEB-F9745157C0B2");

        public string KeyName { get; set; }

        public Guid ID { get; set; }

        public IFileDetail[] FileDetails { get; set; }

        /// <summary>
        /// Pads the serialized bytes with zeros to a multiple of four and XORs them as 32-bit
        /// integers; an empty result becomes four zero bytes. For 6 bytes, two zeros are added and
        /// the two resulting words are XORed. Objects accepted by Equals have identical ToBinary
        /// output, so they get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            List<byte> arr = new List<byte>();
            arr.AddRange(ToBinary());

            while (arr.Count == 0 || arr.Count % 4 != 0) {
                arr.Add(0);
            }

            int value = 0;
            var data = arr.ToArray();

            for (int i = 0; i < arr.Count / 4; i++) {
                value ^= BitConverter.ToInt32(data, i * 4);
            }

            return value;
        }

        public override string ToString()
        {
            return KeyName + " (" + ID.ToString() + ")";
        }

        /// <summary>
        /// These defaults give an object that can be serialized at once, since ToBinary needs a
        /// non-null KeyName and FileDetails.
        /// </summary>
        public SoftwareConfigurationInformation()
        {
            ID = Guid.Empty;
            FileDetails = new FileDetail[0];
            KeyName = string.Empty;
        }

        public class FileDetail : IFileDetail
        {
            public static bool Equals(IFileDetail file1, IFileDetail file2)
            {
                return getUniqueKey(file1) == getUniqueKey(file2);
            }

            public static bool Equals(IFileDetail[] arr1, IFileDetail[] arr2)
            {
                IFileDetail[] diff;
                return Equals(arr1, arr2, out diff);
            }

            /// <summary>
            /// Treats both arrays as sets keyed by getUniqueKey, compared case-insensitively.
            /// Entries of arr2 with no match in arr1 go into diff first, followed by the arr1
            /// entries that were never matched; the result is true only when diff is empty.
            /// Duplicate keys in arr1 collapse to one, so a key listed twice in arr2 but once in
            /// arr1 puts the second copy into diff.
            /// </summary>
            public static bool Equals(IFileDetail[] arr1, IFileDetail[] arr2, out IFileDetail[] diff)
            {
                var df = new List<IFileDetail>();
                var d1 = new Dictionary<string, IFileDetail>(StringComparer.OrdinalIgnoreCase);

                foreach (var item in arr1) {
                    d1[getUniqueKey(item)] = item;
                }
                foreach (var item in arr2) {
                    var uk = getUniqueKey(item);
                    if (d1.ContainsKey(uk)) {
                        d1.Remove(uk);
                    } else {
                        df.Add(item);
                    }
                }

                df.AddRange(d1.Values.ToArray());
                diff = df.ToArray();
                return diff.Length == 0;
            }

            /// <summary>
            /// Empty input yields a FileDetail with FileID 0 and null Name and Path. Otherwise the
            /// parts are read in the order ToBinary writes them: the 8-byte FileID, then the UTF-8
            /// Name, then the UTF-8 Path.
            /// </summary>
            public static IFileDetail FromBinary(byte[] data)
            {
                var fd = new FileDetail();
                if (data.Length > 0) {
                    List<byte[]> arr = QuavoZa.Communication.BinaryJoiner.ToSeveralArrays(data);
                    fd.FileID = BitConverter.ToUInt64(arr[0], 0);
                    fd.Name = Encoding.UTF8.GetString(arr[1]);
                    fd.Path = Encoding.UTF8.GetString(arr[2]);
                }
                return fd;
            }

            public static byte[] ToBinary(IFileDetail fileDetail)
            {
                // A null Name or Path is written as an empty string, so it reads back as empty
                // rather than null.
                var n = fileDetail.Name ?? string.Empty;
                var p = fileDetail.Path ?? string.Empty;
                //3 - fields to transmit
                var arr = new List<byte[]>();
                arr.Add(BitConverter.GetBytes(fileDetail.FileID));
                arr.Add(Encoding.UTF8.GetBytes(n));
                arr.Add(Encoding.UTF8.GetBytes(p));
                
                return BinaryJoiner.ToOneArray(arr);
            }

            public ulong FileID { get; set; }

            public string Name { get; set; }

            public string Path { get; set; }

            /// <summary>
            /// Joins the FileID, a tab, and the Path and Name combined under a fixed first segment,
            /// with null parts counted as empty. The static Equals overloads treat entries with
            /// equal keys as equal.
            /// </summary>
            private static string getUniqueKey(IFileDetail detail)
            {
                return detail.FileID.ToString() +
                    "\t" +
                    System.IO.Path.Combine("foo", detail.Path ?? string.Empty, detail.Name ?? string.Empty);
            }
        }

        /// <summary>
        /// Reads the three top-level parts written by ToBinary: a 16-byte Guid, the UTF-8 key name,
        /// and the joined file blobs, each of which is decoded by FileDetail.FromBinary.
        /// </summary>
        public SoftwareConfigurationInformation(byte[] data)
        {
            var arr = BinaryJoiner.ToSeveralArrays(data);
            ID = new Guid(arr[0]);
            KeyName = Encoding.UTF8.GetString(arr[1]);
            var arrFiles = BinaryJoiner.ToSeveralArrays(arr[2]);
            var fileDetails = new List<IFileDetail>();
            for (int i = 0; i < arrFiles.Count; i++) {
                fileDetails.Add(FileDetail.FromBinary(arrFiles[i]));
            }

            FileDetails = fileDetails.ToArray();
        }

        public byte[] ToBinary()
        {
            List<byte[]> arr = new List<byte[]>();
            arr.Add(ID.ToByteArray());
            arr.Add(Encoding.UTF8.GetBytes(KeyName));
            var lstFileBinaries = new List<byte[]>();
            foreach (IFileDetail fd in FileDetails) {
                lstFileBinaries.Add(FileDetail.ToBinary(fd));
            }
            arr.Add(BinaryJoiner.ToOneArray(lstFileBinaries));
            return BinaryJoiner.ToOneArray(arr);
        }

        /// <summary>
        /// Checks the cheap fields first: the ID, the exact KeyName, then the file entries in order
        /// with case-insensitive name and path. It then compares the full ToBinary bytes, which are
        /// case-sensitive, so two lists that differ only in letter case pass the earlier check but
        /// fail here.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SoftwareConfigurationInformation;
            if (other != null) {
                if (other.ID == ID) {
                    if (this.KeyName == other.KeyName) {
                        if (areFileDetailArrsEqual(this.FileDetails, other.FileDetails)) {
                            var fthis = this.ToBinary();
                            var fother = other.ToBinary();

                            if (fthis.Length == fother.Length) {
                                for (int i = 0; i < fthis.Length; i++) {
                                    if (fthis[i] != fother[i]) {
                                        return false;
                                    }
                                }
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the entries position by position, so the same files in a different order are
        /// unequal, and arrays of unequal length also fail through SequenceEqual. ToLower uses the
        /// current culture.
        /// </summary>
        private static bool areFileDetailArrsEqual(IFileDetail[] arr1, IFileDetail[] arr2)
        {
            if (arr1.Select(x => x.FileID).SequenceEqual(arr2.Select(x => x.FileID))) {
                if (arr1.Select(x => (x.Name ?? string.Empty).ToLower()).SequenceEqual(arr2.Select(x => (x.Name ?? string.Empty).ToLower()))) {
                    return arr1.Select(x => (x.Path ?? string.Empty).ToLower()).SequenceEqual(arr2.Select(x => (x.Path ?? string.Empty).ToLower()));
                }
            }
            return false;
        }
    }
}
