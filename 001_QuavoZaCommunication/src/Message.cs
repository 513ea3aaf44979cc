using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuavoZa.Communication
{
    /// <summary>
    /// A message between two clients over the server.
    /// </summary>
    public class Message
    {
        #region >-------------------------------------------------- Constructor --------------------------------------------------<
        /// <summary>
        /// Creates a new message.
        /// </summary>
        public Message()
        {
            ID = Guid.NewGuid();
        }
        /// <summary>
        /// Creates a new instance of the Message class.
        /// </summary>
        /// <param name="from">The ID of the client who made the message.</param>
        /// <param name="to">The ID of the client who will recieve the message.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="plainTextBody">The plain text body of the message.</param>
        public Message(Guid from, Guid to, string subject, string plainTextBody) : this(from, to, subject, plainTextBody, String.Empty, null, null, null, null, null, null) { }
        /// <summary>
        /// Creates a new instance of the Message class.
        /// </summary>
        /// <param name="from">The ID of the client who made the message.</param>
        /// <param name="to">The ID of the client who will recieve the message.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="plainTextBody">The plain text body of the message.</param>
        /// <param name="richFormatBody">The rich text body of the message.</param>
        /// <param name="attachmentName1">The name of the first attachment.</param>
        /// <param name="attachment1">The binary value of the first attachment.</param>
        /// <param name="attachmentName2">The name of the second attachment.</param>
        /// <param name="attachment2">The binary value of the second attachment.</param>
        /// <param name="attachmentName3">The name of the third attachment.</param>
        /// <param name="attachment3">The binary value of the third attachment.</param>
        public Message(Guid from, Guid to, string subject, string plainTextBody, string richFormatBody, string attachmentName1, byte[] attachment1, string attachmentName2, byte[] attachment2, string attachmentName3, byte[] attachment3) : this(from, to, subject, plainTextBody, richFormatBody, attachmentName1, attachment1, attachmentName2, attachment2, attachmentName3, attachment3, Guid.NewGuid()) { }
        /// <summary>
        /// Creates a new instance of the Message class.
        /// </summary>
        /// <param name="from">The ID of the client who made the message.</param>
        /// <param name="to">The ID of the client who will recieve the message.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="plainTextBody">The plain text body of the message.</param>
        /// <param name="richFormatBody">The rich text body of the message.</param>
        /// <param name="attachmentName1">The name of the first attachment.</param>
        /// <param name="attachment1">The binary value of the first attachment.</param>
        /// <param name="attachmentName2">The name of the second attachment.</param>
        /// <param name="attachment2">The binary value of the second attachment.</param>
        /// <param name="attachmentName3">The name of the third attachment.</param>
        /// <param name="attachment3">The binary value of the third attachment.</param>
        /// <param name="selectID">The ID of the message that should be used.</param>
        public Message(Guid from, Guid to, string subject, string plainTextBody, string richFormatBody, string attachmentName1, byte[] attachment1, string attachmentName2, byte[] attachment2, string attachmentName3, byte[] attachment3, Guid selectID)
        {
            ID = selectID;
            From = from;
            To = to;
            Subject = subject;
            PlainTextBody = plainTextBody;
            RichFormatBody = richFormatBody;
            AttachmentName1 = attachmentName1;
            AttachmentName2 = attachmentName2;
            AttachmentName3 = attachmentName3;
            Attachment1 = attachment1;
            Attachment2 = attachment2;
            Attachment3 = attachment3;
        }
        #endregion
        /// <summary>
        /// Creates a copy of this instance of the Message class.
        /// </summary>
        /// <returns>A copy of this instance of the Message class.</returns>
        public Message Copy()
        {
            // Copying goes through the byte form, so the copy shares no attachment arrays or
            // strings with this message; only the ID is then replaced, which makes the copy
            // unequal to this message under Equals.
            var outputMessage = new Message(this.ToBinary());
            outputMessage.ID = Guid.NewGuid();
            return outputMessage;
        }
        #region >-------------------------------------------------- Byte Conversion --------------------------------------------------<
        /// <summary>
        /// Creates a new instance of the Message class.
        /// </summary>
        /// <param name="data">The data.</param>
        public Message(byte[] data) : this(data, 0, data.Length) { }
        /// <summary>
        /// Creates a new instance of the Message class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="startIndex">The index of the starting position in the array.</param>
        /// <param name="length">The length of the message data.</param>
        public Message(byte[] data, int startIndex, int length)
        {
            // The twelve parts must come back in the order ToBinary writes them: ID, From, To,
            // subject, plain body, rich body, three names, then three attachments. Reordering
            // either side mixes up the fields.
            var data2 = BinaryJoiner.ToSeveralArrays(data, startIndex, length);
            // Guid(byte[]) needs exactly 16 bytes, so the first three parts must be full Guids
            // written by ToByteArray.
            ID = new Guid(data2[0]);
            From = new Guid(data2[1]);
            To = new Guid(data2[2]);
            // An empty part decodes to an empty string, never null, so a null field read back from
            // the byte form becomes an empty string.
            Subject = Encoding.UTF8.GetString(data2[3]);
            PlainTextBody = Encoding.UTF8.GetString(data2[4]);
            RichFormatBody = Encoding.UTF8.GetString(data2[5]);
            AttachmentName1 = Encoding.UTF8.GetString(data2[6]);
            AttachmentName2 = Encoding.UTF8.GetString(data2[7]);
            AttachmentName3 = Encoding.UTF8.GetString(data2[8]);
            // An empty part stays as a zero-length array, so an attachment that was null before
            // conversion comes back as an empty array, not null.
            Attachment1 = data2[9]; 
            Attachment2 = data2[10];
            Attachment3 = data2[11];
        }
        /// <summary>
        /// Gets the byte array that represents the message.
        /// </summary>
        /// <returns>The byte array that represents the message.</returns>
        public byte[] ToBinary()
        {
            var output = new List<byte[]>();
            output.Add(ID.ToByteArray());
            output.Add(From.ToByteArray());
            output.Add(To.ToByteArray());
            // A null or empty text field is written as a zero-length part, so null and empty both
            // give the same bytes and compare equal.
            if (String.IsNullOrEmpty(Subject))
                output.Add(new byte[0]);
            else
                output.Add(Encoding.UTF8.GetBytes(Subject));
            if (String.IsNullOrEmpty(PlainTextBody))
                output.Add(new byte[0]);
            else
                output.Add(Encoding.UTF8.GetBytes(PlainTextBody));
            if (String.IsNullOrEmpty(RichFormatBody))
                output.Add(new byte[0]);
            else
                output.Add(Encoding.UTF8.GetBytes(RichFormatBody));
            if (String.IsNullOrEmpty(AttachmentName1))
                output.Add(new byte[0]);
            else
                output.Add(Encoding.UTF8.GetBytes(AttachmentName1));
            if (String.IsNullOrEmpty(AttachmentName2))
                output.Add(new byte[0]);
            else
                output.Add(Encoding.UTF8.GetBytes(AttachmentName2));
            if (String.IsNullOrEmpty(AttachmentName3))
                output.Add(new byte[0]);
            else
                output.Add(Encoding.UTF8.GetBytes(AttachmentName3));
            // A null attachment is written as a zero-length part, the same as an empty array, so
            // the two cannot be told apart after a round trip.
            if (Attachment1 == null)
                output.Add(new byte[0]);
            else
                output.Add(Attachment1);
            if (Attachment2 == null)
                output.Add(new byte[0]);
            else
                output.Add(Attachment2);
            if (Attachment3 == null)
                output.Add(new byte[0]);
            else
                output.Add(Attachment3);
            // Equals, GetHashCode and Copy all depend on this output, so any change to the field
            // order or encoding changes equality and hashing too.
            return BinaryJoiner.ToOneArray(output);
        }
        #endregion
        /// <summary>
        /// Gets the message ID.
        /// </summary>
        public Guid ID { get; private set; }
        /// <summary>
        /// Gets or sets the ID of the client who sent the messsage.
        /// </summary>
        public Guid From { get; set; }
        /// <summary>
        /// Gets or sets the ID of the client who will receive the message.
        /// </summary>
        public Guid To { get; set; }
        /// <summary>
        /// Gets or sets the subject of the message.
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// Gets or sets the plain-text body of the message.
        /// </summary>
        public string PlainTextBody { get; set; }
        /// <summary>
        /// Gets or sets the rich-text body of the message.
        /// </summary>
        public string RichFormatBody { get; set; }
        /// <summary>
        /// Gets or sets the name of the first attachment.
        /// </summary>
        public string AttachmentName1 { get; set; }
        /// <summary>
        /// Gets or sets the name of the second attachment.
        /// </summary>
        public string AttachmentName2 { get; set; }
        /// <summary>
        /// Gets or sets the name of the third attachment.
        /// </summary>
        public string AttachmentName3 { get; set; }
        /// <summary>
        /// Gets or sets the first attachment's data.
        /// </summary>
        public byte[] Attachment1 { get; set; }
        /// <summary>
        /// Gets or sets the second attachment's data.
        /// </summary>
        public byte[] Attachment2 { get; set; }
        /// <summary>
        /// Gets or sets the third attachment's data.
        /// </summary>
        public byte[] Attachment3 { get; set; }
        /// <summary>
        /// Returns a string value representation of the current Message.
        /// </summary>
        /// <returns>A string value representation of the current Message.</returns>
        public override string ToString()
        {
            return "Message: " + ID.ToString() + "{" + Subject + "} (" + From.ToString() + " -> " + To.ToString() + ")";
        }
        /// <summary>
        /// Returns the hash code for this Message.
        /// </summary>
        /// <returns>The hash code for this Message.</returns>
        public override int GetHashCode()
        {
            // The hash covers the whole byte form, ID included, so two messages with equal content
            // but different IDs usually hash differently, and changing any property after the
            // message is put in a hashed collection changes its hash.
            int output = 0;
            var data = new List<byte>();
            data.AddRange(ToBinary());
            // The loop also pads a zero-length result up to four bytes, so the read below always
            // has a full 32-bit word. For example, 37 bytes are padded to 40 and give ten words.
            while(data.Count == 0 || data.Count % 4 != 0) //Ensure it has a divisible 4 length.
            {
                data.Add(0);
            }
            var bytes = data.ToArray(); //Convert it to a byte array.
            // XOR of the 32-bit words: words that appear an even number of times cancel out, so
            // such inputs may collide, which a hash code allows.
            for (int i = 0; i < data.Count / 4; i++) //Perform an XOR on the 32-bit ints in the byte array and increase the output to obtain a hashcode.
            {
                // BitConverter uses the machine's byte order, so the value can differ between
                // platforms; it only needs to be stable within one process.
                output ^= BitConverter.ToInt32(bytes, i * 4);
            }
            return output; //Return it.
        }
        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare to this instance.</param>
        /// <returns>true if the object is equal to this Message; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a Message, and null, compare unequal.
            var other = (obj as Message);
            if (other == null) return false;
            var thisBytes = ToBinary();
            var otherBytes = other.ToBinary();
            // Two messages are equal only when their full byte forms match, ID included; a copy
            // made by Copy is therefore never equal to its source.
            if (thisBytes.Length == otherBytes.Length)
            {
                for (int i = 0; i < thisBytes.Length; i++)
                {
                    if (thisBytes[i] != otherBytes[i]) return false;
                }
                return true;
            }
            else return false;
        }
    }
}
