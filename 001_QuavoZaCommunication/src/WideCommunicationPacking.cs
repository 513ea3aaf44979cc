/*
 * Builds and parses the binary packets for sending messages, downloading queued messages and
 * reporting which downloaded messages were delivered. Each packet starts with a 6-byte header
 * holding the protocol version, the package type and four zero bytes. The header is followed by
 * fields in the clear and then one encrypted blob. Each packet type has a builder taking out
 * byte[], plus parse overloads; the ones without an Encryption read only clear fields, so the
 * receiver can choose the key before calling the overload that decrypts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuavoZa.Communication;

namespace QuavoZa.Communication
{
    internal static class WideCommunicationPacking
    {
        /// <summary>
        /// The algorithm UserEncryptionStorage uses for per-user keys.
        /// </summary>
        internal static EncryptionAlgorithmEnum LOGIN_ENCRYPTION_ALGORITHM = EncryptionAlgorithmEnum.Rijndael_128;

        /// <summary>
        /// These numbers are written as the second header byte, so each one must fit in a byte.
        /// </summary>
        public enum PackageTypeEnum
        {
            SendMessageRequest = 18,
            MessageDownloadRequest = 128,
            MessageDownloadResponse = 129,
            MessageHandleCompleteRequest = 132,
            MessageHandleCompleteResponse = 133
        }

        /// <summary>
        /// One version byte, one type byte and the four zero bytes written by writeHeader.
        /// </summary>
        public const int HEADER_SIZE = 6;
        private static void writeHeader(BinaryJoiner bj, PackageTypeEnum type)
        {
            bj.WriteByte(WideTerminal.PROTOCOLL_VERSION);
            // Convert.ToByte throws OverflowException for values above 255; all defined types fit.
            bj.WriteByte(Convert.ToByte((int)type));
            bj.Write(new byte[] { 0, 0, 0, 0 }, 0, 4);
        }

        /// <summary>
        /// Any mismatch in version or type ends parsing with an exception.
        /// </summary>
        private static void checkHeader(byte[] data, PackageTypeEnum expectedType)
        {
            if (GetPackageType(data) != expectedType) {
                throw new Exception("Not expected package type. Type is {" + GetPackageType(data).ToString() + "} while {" + expectedType.ToString() + "} was expected");
            }
        }

        /// <summary>
        /// An empty array throws IndexOutOfRangeException at data[0]. A type byte that is not in
        /// the enum is still cast and returned, and it is rejected later by checkHeader or the
        /// caller's switch.
        /// </summary>
        public static PackageTypeEnum GetPackageType(byte[] data)
        {
            if (data[0] == WideTerminal.PROTOCOLL_VERSION) {
                return (PackageTypeEnum)Convert.ToInt32(data[1]);
            }
            List<string> lst = new List<string>();

            // Builds a hex dump of the start of the packet for the error text; the check after
            // each add stops it at 33 bytes.
            for (int i = 0; i < data.Length; i++)
            {
                lst.Add(data[i].ToString("X").PadLeft(2, '0'));
                if (lst.Count > 32)
                    break;
            }
            throw new Exception("Wrong protocoll version. Current version is {" + data[0].ToString() + "} while {" + WideTerminal.PROTOCOLL_VERSION + "} was expected. {" + string.Join(" ", lst.ToArray()) + "} ");
        }
        
        /// <summary>
        /// The layout is the header, the 16-byte global user ID at offset 6, a 4-byte key length at
        /// 22 and the UTF-8 system key at 26. After that comes the encrypted join of the address
        /// data and the message. The user ID and key stay readable so the receiver can pick the
        /// decryption key.
        /// </summary>
        public static void SendMessageRequest(out byte[] data, Guid globalUserID, string selectSystemKey, Encryption selectEncryption, Message selectMessage, byte[] selectAddressData)
        {
            BinaryJoiner bj = new BinaryJoiner();
            writeHeader(bj, PackageTypeEnum.SendMessageRequest);
            bj.Write(globalUserID.ToByteArray());

            var keyData = Encoding.UTF8.GetBytes(selectSystemKey);
            // The length uses BitConverter and therefore the machine's byte order, which matches
            // the reader's BitConverter.ToInt32.
            bj.Write(BitConverter.GetBytes(keyData.Length));
            bj.Write(keyData);

            List<byte[]> lst = new List<byte[]>();
            lst.Add(selectAddressData);
            lst.Add(selectMessage.ToBinary());
            bj.Write(selectEncryption.Encrypt(BinaryJoiner.ToOneArray(lst)));

            data = bj.ToArray();
        }

        public static void SendMessageRequest(byte[] data, out Guid globalUserID, out string systemKey)
        {
            checkHeader(data, PackageTypeEnum.SendMessageRequest);

            var tmp16 = new byte[16];

            Buffer.BlockCopy(data, HEADER_SIZE, tmp16, 0, tmp16.Length);
            globalUserID = new Guid(tmp16);

            // 22 is HEADER_SIZE plus the 16 bytes of the GUID.
            int keyLength = BitConverter.ToInt32(data, 22);
            systemKey = Encoding.UTF8.GetString(data, 22 + 4, keyLength);
        }

        public static void SendMessageRequest(byte[] data, Encryption selectEncryption, out Message message, out byte[] addressData)
        {
            checkHeader(data, PackageTypeEnum.SendMessageRequest);

            int keyLength = BitConverter.ToInt32(data, 22);
            // The cipher text starts right after the key: for a 3-byte key it begins at 29 and
            // runs for data.Length - 29 bytes.
            var dec = selectEncryption.Decrypt(data, 22 + 4 + keyLength, data.Length - (22 + keyLength + 4));
            var arr = BinaryJoiner.ToSeveralArrays(dec);

            addressData = arr[0];
            // arr[0] and arr[1] follow the order in which the builder adds them.
            message = new Message(arr[1]);
        }
        
        /// <summary>
        /// The layout is the header, a clear 4-byte key index at 6, and then the maximum count
        /// encrypted as decimal UTF-8 text from offset 10.
        /// </summary>
        public static void MessageDownloadRequest(out byte[] data, int keyIndex, int maxMessageCount, Encryption selectEncryption)
        {
            BinaryJoiner bj = new BinaryJoiner();
            writeHeader(bj, PackageTypeEnum.MessageDownloadRequest);

            bj.Write(BitConverter.GetBytes(keyIndex));
            var strData = Encoding.UTF8.GetBytes(maxMessageCount.ToString());
            bj.Write(selectEncryption.Encrypt(strData));

            data = bj.ToArray();
        }

        public static void MessageDownloadRequest(byte[] data, out int keyIndex)
        {
            checkHeader(data, PackageTypeEnum.MessageDownloadRequest);
            // Reads the clear key index so the receiver can select the pool key.
            keyIndex = BitConverter.ToInt32(data, HEADER_SIZE);
        }

        public static void MessageDownloadRequest(byte[] data, Encryption selectEncryption, out int maxMessageCount)
        {
            checkHeader(data, PackageTypeEnum.MessageDownloadRequest);

            // 10 is HEADER_SIZE plus 4, and the length is whatever remains, so 42 bytes give 32
            // bytes of cipher text. int.Parse throws if the decrypted text is not a number.
            var dec = selectEncryption.Decrypt(data, 10, data.Length - HEADER_SIZE - 4);
            maxMessageCount = int.Parse(Encoding.UTF8.GetString(dec));
        }

        /// <summary>
        /// No clear fields follow the header, so the receiver must already know the key. The
        /// encrypted blob joins two nested lists: message blobs first, then transport preference
        /// blobs.
        /// </summary>
        public static void MessageDownloadResponse(out byte[] data, Message[] selectMessages, MessageTransportPreferences[] selectMessageTransportPreferences, Encryption selectEncryption)
        {
            BinaryJoiner bj = new BinaryJoiner();
            writeHeader(bj, PackageTypeEnum.MessageDownloadResponse);

            var lstMessagesBinaries = new List<byte[]>();
            foreach (var x in selectMessages)
            {
                lstMessagesBinaries.Add(x.ToBinary());
            }
            List<byte[]> lstMessageTransportPreferences = new List<byte[]>();
            foreach (var mtp in selectMessageTransportPreferences)
            {
                lstMessageTransportPreferences.Add(mtp.ToBinary());
            }
            var lst = new List<byte[]>();
            lst.Add(BinaryJoiner.ToOneArray(lstMessagesBinaries));
            lst.Add(BinaryJoiner.ToOneArray(lstMessageTransportPreferences));
            var messagesAndPreferences = BinaryJoiner.ToOneArray(lst);

            bj.Write(selectEncryption.Encrypt(messagesAndPreferences));

            data = bj.ToArray();
        }

        public static void MessageDownloadResponse(byte[] data, out Message[] selectMessages, out MessageTransportPreferences[] selectMessageTransportPreferences, Encryption selectEncryption)
        {
            checkHeader(data, PackageTypeEnum.MessageDownloadResponse);

            // Decrypts everything after the header; part 0 holds the messages and part 1 the
            // preferences.
            var arrMessagesAndPreferences = BinaryJoiner.ToSeveralArrays(selectEncryption.Decrypt(data, HEADER_SIZE, data.Length - HEADER_SIZE));

            var arrMessages = BinaryJoiner.ToSeveralArrays(arrMessagesAndPreferences[0]);
            var arrPreferences = BinaryJoiner.ToSeveralArrays(arrMessagesAndPreferences[1]);

            selectMessages = new Message[arrMessages.Count];
            for (int i = 0; i < selectMessages.Length; i++)
            {
                selectMessages[i] = new Message(arrMessages[i]);
            }
            selectMessageTransportPreferences = new MessageTransportPreferences[arrPreferences.Count];
            for (int i = 0; i < selectMessageTransportPreferences.Length; i++)
            {
                selectMessageTransportPreferences[i] = new MessageTransportPreferences(arrPreferences[i]);
            }
        }

        /// <summary>
        /// The layout matches the download request: a clear key index at 6, then an encrypted join
        /// of the sent and not-sent GUID lists, with each GUID stored as its 16-byte array.
        /// </summary>
        public static void MessageHandleCompleteRequest(out byte[] data, int keyIndex, Guid[] messagesSent, Guid[] messagesNotSent, Encryption selectEncryption)
        {
            BinaryJoiner bj = new BinaryJoiner();
            writeHeader(bj, WideCommunicationPacking.PackageTypeEnum.MessageHandleCompleteRequest);

            bj.Write(BitConverter.GetBytes(keyIndex));

            var lstSentBinaries = new List<byte[]>();
            var lstNotSentBinaries = new List<byte[]>();

            foreach (var x in messagesSent)
            {
                lstSentBinaries.Add(x.ToByteArray());
            }
            foreach (var x in messagesNotSent)
            {
                lstNotSentBinaries.Add(x.ToByteArray());
            }
            var lst = new List<byte[]>();
            lst.Add(BinaryJoiner.ToOneArray(lstSentBinaries));
            lst.Add(BinaryJoiner.ToOneArray(lstNotSentBinaries));

            bj.Write(selectEncryption.Encrypt(BinaryJoiner.ToOneArray(lst)));

            data = bj.ToArray();
        }

        public static void MessageHandleCompleteRequest(byte[] data, out int keyIndex)
        {
            checkHeader(data, PackageTypeEnum.MessageHandleCompleteRequest);

            keyIndex = BitConverter.ToInt32(data, HEADER_SIZE);
        }

        public static void MessageHandleCompleteRequest(byte[] data, out Guid[] messagesSent, out Guid[] messagesNotSent, Encryption selectEncryption)
        {
            checkHeader(data, PackageTypeEnum.MessageHandleCompleteRequest);

            var keyIndex = BitConverter.ToInt32(data, HEADER_SIZE);

            // Decryption starts at offset 10, after the header and key index, and covers the rest
            // of the packet.
            var dec = selectEncryption.Decrypt(data, 10, data.Length - HEADER_SIZE - 4);

            var arrMessagesAndPreferences = BinaryJoiner.ToSeveralArrays(dec);

            var messagesSentBinaries = BinaryJoiner.ToSeveralArrays(arrMessagesAndPreferences[0]);
            var messagesNotSentBinaries = BinaryJoiner.ToSeveralArrays(arrMessagesAndPreferences[1]);

            messagesSent = new Guid[messagesSentBinaries.Count];
            for (int i = 0; i < messagesSent.Length; i++)
            {
                // Each part must be exactly 16 bytes, or new Guid throws.
                messagesSent[i] = new Guid(messagesSentBinaries[i]);
            }
            messagesNotSent = new Guid[messagesNotSentBinaries.Count];
            for (int i = 0; i < messagesNotSent.Length; i++)
            {
                messagesNotSent[i] = new Guid(messagesNotSentBinaries[i]);
            }
        }
    }
}
