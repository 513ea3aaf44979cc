// Stand-in for SQL Server, for the launcher's robot (SimulatorConfiguration): it listens on
// loopback and speaks as much of TDS 7.4 as Mono's System.Data.SqlClient uses for the robot's
// statements: PRELOGIN (encryption not supported), LOGIN7 (any user), and RPC calls of
// sp_executesql with nvarchar, int, real and uniqueidentifier parameters. RobotDatabase runs the
// statements on its JSON tables; a select answers with its columns and rows, a delete or insert
// with its row count, a failed statement with an error that the client throws as a SqlException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace QuavoZa.SqlServer
{
    public class TdsServer
    {
        private const byte PACKET_RPC = 0x03;
        private const byte PACKET_REPLY = 0x04;
        private const byte PACKET_LOGIN7 = 0x10;
        private const byte PACKET_PRELOGIN = 0x12;
        // Replies are cut into packets no longer than the client's buffer before it logs in.
        private const int PACKET_SIZE = 4096;
        private const ushort SP_EXECUTESQL = 10;
        private const byte TYPE_GUID = 0x24;
        private const byte TYPE_INTN = 0x26;
        private const byte TYPE_BITN = 0x68;
        private const byte TYPE_FLTN = 0x6D;
        private const byte TYPE_NVARCHAR = 0xE7;
        private const ushort DONE_ERROR = 0x02;
        private const ushort DONE_COUNT = 0x10;
        private const ushort COMMAND_SELECT = 0xC1;
        // SQL_Latin1_General_CP1_CI_AS: LCID 1033 with its compare flags, and its sort id.
        private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly byte[] VERSION = { 15, 0, 0x07, 0xD0 };

        private readonly TcpListener listener;
        private readonly RobotDatabase database;

        public TdsServer(RobotDatabase database, int port)
        {
            this.database = database;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true, Name = "TDS listener" }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public static void Main(string[] args)
        {
            var dataFile = Path.GetFullPath(args[1]);
            var server = new TdsServer(new RobotDatabase(dataFile), int.Parse(args[0]));
            Console.WriteLine("SQL Server stand-in: 127.0.0.1," + server.Port + " (data: " + dataFile + ")");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        if (type == PACKET_PRELOGIN)
                        {
                            WritePreLogin(reply);
                        }
                        else if (type == PACKET_LOGIN7)
                        {
                            WriteLogin(reply, message);
                        }
                        else
                        {
                            WriteStatementReply(reply, type, message);
                        }
                        Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
                    }
                }
                catch (Exception)
                {
                    // The client went away, or sent what the stand-in cannot read.
                }
            }
        }

        /// <summary>
        /// A whole message: the payloads of its packets up to the one marked as the last.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                {
                    return null;
                }
                var payload = new byte[(header[2] << 8 | header[3]) - header.Length];
                if (!ReadFully(stream, payload))
                {
                    return null;
                }
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
            {
                if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static void Send(Stream stream, byte[] tokens)
        {
            byte packetId = 1;
            var offset = 0;
            do
            {
                var length = Math.Min(PACKET_SIZE - 8, tokens.Length - offset);
                var last = offset + length == tokens.Length;
                stream.Write(new byte[] { PACKET_REPLY, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(tokens, offset, length);
                offset += length;
            }
            while (offset < tokens.Length);
        }

        /// <summary>
        /// The options VERSION, ENCRYPTION (not supported), INSTOPT and MARS (off): a table of
        /// option, offset and length (big-endian), closed by 0xFF, then their values.
        /// </summary>
        private static void WritePreLogin(BinaryWriter reply)
        {
            var options = new Dictionary<byte, byte[]> { { 0, VERSION.Concat(new byte[2]).ToArray() }, { 1, new byte[] { 2 } }, { 2, new byte[] { 0 } }, { 4, new byte[] { 0 } } };
            var offset = options.Count * 5 + 1;
            foreach (var option in options)
            {
                reply.Write(new[] { option.Key, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)option.Value.Length });
                offset += option.Value.Length;
            }
            reply.Write((byte)0xFF);
            foreach (var option in options)
            {
                reply.Write(option.Value);
            }
        }

        /// <summary>
        /// Takes any login: ENVCHANGEs of the database that LOGIN7 names and of the collation,
        /// LOGINACK for TDS 7.4, DONE.
        /// </summary>
        private static void WriteLogin(BinaryWriter reply, byte[] login)
        {
            // The database's offset and length in characters stand at bytes 68 and 70 of LOGIN7.
            var database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            reply.Write((byte)0xE3);
            reply.Write((ushort)(3 + database.Length * 2));
            reply.Write((byte)1);
            WriteText(reply, database);
            reply.Write((byte)0);

            reply.Write((byte)0xE3);
            reply.Write((ushort)(3 + COLLATION.Length));
            reply.Write((byte)7);
            reply.Write((byte)COLLATION.Length);
            reply.Write(COLLATION);
            reply.Write((byte)0);

            var program = "QuavoZa SQL Server stand-in";
            reply.Write((byte)0xAD);
            reply.Write((ushort)(1 + 4 + 1 + program.Length * 2 + VERSION.Length));
            reply.Write((byte)1);
            reply.Write(new byte[] { 0x74, 0, 0, 4 });
            WriteText(reply, program);
            reply.Write(VERSION);
            WriteDone(reply, 0, 0, 0);
        }

        /// <summary>
        /// Runs an RPC call of sp_executesql, whose first two parameters are the statement and
        /// the declaration of the others; anything else, or a statement that fails, answers an
        /// error.
        /// </summary>
        private void WriteStatementReply(BinaryWriter reply, byte type, byte[] rpc)
        {
            try
            {
                var reader = new BinaryReader(new MemoryStream(rpc), Encoding.Unicode);
                // ALL_HEADERS starts with its own length.
                reader.BaseStream.Position = reader.ReadInt32();
                if (type != PACKET_RPC || reader.ReadUInt16() != 0xFFFF || reader.ReadUInt16() != SP_EXECUTESQL)
                {
                    throw new SqlError(2812, "The stand-in takes only RPC calls of sp_executesql.");
                }
                reader.ReadUInt16();
                var parameters = new List<KeyValuePair<string, object>>();
                while (reader.BaseStream.Position < rpc.Length)
                {
                    var name = new string(reader.ReadChars(reader.ReadByte()));
                    reader.ReadByte();
                    parameters.Add(new KeyValuePair<string, object>(name.TrimStart('@'), ReadValue(reader)));
                }
                var result = database.Execute((string)parameters[0].Value, parameters.Skip(2).ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase));
                if (result.Columns != null)
                {
                    WriteColumns(reply, result.Columns);
                    foreach (var row in result.Rows)
                    {
                        reply.Write((byte)0xD1);
                        for (int i = 0; i < row.Length; i++)
                        {
                            WriteValue(reply, result.Columns[i].Value, row[i]);
                        }
                    }
                }
                WriteDone(reply, DONE_COUNT, result.Columns != null ? COMMAND_SELECT : (ushort)0, result.Count);
            }
            catch (Exception ex)
            {
                WriteError(reply, ex is SqlError ? ((SqlError)ex).Number : 50000, ex.Message);
                WriteDone(reply, DONE_ERROR, 0, 0);
            }
        }

        /// <summary>
        /// A parameter's TYPE_INFO and value, as a string, int, double or null.
        /// </summary>
        private static object ReadValue(BinaryReader reader)
        {
            var type = reader.ReadByte();
            if (type == TYPE_NVARCHAR)
            {
                var maxLength = reader.ReadUInt16();
                reader.ReadBytes(COLLATION.Length);
                if (maxLength != 0xFFFF)
                {
                    var length = reader.ReadUInt16();
                    return length == 0xFFFF ? null : new string(reader.ReadChars(length / 2));
                }
                // nvarchar(max): the whole length (all ones for NULL), then chunks up to an empty one.
                if (reader.ReadUInt64() == ulong.MaxValue)
                {
                    return null;
                }
                var text = new StringBuilder();
                for (int chunk; (chunk = reader.ReadInt32()) > 0;)
                {
                    text.Append(reader.ReadChars(chunk / 2));
                }
                return text.ToString();
            }
            if (type != TYPE_INTN && type != TYPE_FLTN && type != TYPE_GUID)
            {
                throw new SqlError(8016, "The stand-in takes no parameter of TDS type 0x" + type.ToString("X2") + ".");
            }
            reader.ReadByte();
            var data = reader.ReadBytes(reader.ReadByte());
            if (data.Length == 0)
            {
                return null;
            }
            if (type == TYPE_GUID)
            {
                return new Guid(data).ToString();
            }
            if (type == TYPE_INTN)
            {
                return BitConverter.ToInt32(data, 0);
            }
            // A real keeps its own decimal digits.
            return data.Length == 4 ? (double)(decimal)BitConverter.ToSingle(data, 0) : BitConverter.ToDouble(data, 0);
        }

        /// <summary>
        /// COLMETADATA: each column nullable, as bit, int, float or nvarchar(4000).
        /// </summary>
        private static void WriteColumns(BinaryWriter reply, List<KeyValuePair<string, JTokenType>> columns)
        {
            reply.Write((byte)0x81);
            reply.Write((ushort)columns.Count);
            foreach (var column in columns)
            {
                reply.Write(0u);
                reply.Write((ushort)1);
                switch (column.Value)
                {
                    case JTokenType.Boolean:
                        reply.Write(new byte[] { TYPE_BITN, 1 });
                        break;
                    case JTokenType.Integer:
                        reply.Write(new byte[] { TYPE_INTN, 4 });
                        break;
                    case JTokenType.Float:
                        reply.Write(new byte[] { TYPE_FLTN, 8 });
                        break;
                    default:
                        reply.Write(TYPE_NVARCHAR);
                        reply.Write((ushort)8000);
                        reply.Write(COLLATION);
                        break;
                }
                WriteText(reply, column.Key);
            }
        }

        private static void WriteValue(BinaryWriter reply, JTokenType type, JToken value)
        {
            var isNull = value == null || value.Type == JTokenType.Null;
            switch (type)
            {
                case JTokenType.Boolean:
                    reply.Write(isNull ? new byte[] { 0 } : new byte[] { 1, (byte)((bool)value ? 1 : 0) });
                    break;
                case JTokenType.Integer:
                    reply.Write((byte)(isNull ? 0 : 4));
                    if (!isNull) reply.Write((int)value);
                    break;
                case JTokenType.Float:
                    reply.Write((byte)(isNull ? 0 : 8));
                    if (!isNull) reply.Write((double)value);
                    break;
                default:
                    var text = isNull ? null : Convert.ToString(((JValue)value).Value, System.Globalization.CultureInfo.InvariantCulture);
                    reply.Write((ushort)(isNull ? 0xFFFF : text.Length * 2));
                    if (!isNull) reply.Write(text.ToCharArray());
                    break;
            }
        }

        /// <summary>
        /// ERROR: number, state, class 16 (the client throws), text, server, procedure, line.
        /// </summary>
        private static void WriteError(BinaryWriter reply, int number, string message)
        {
            var server = "127.0.0.1";
            reply.Write((byte)0xAA);
            reply.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            reply.Write(number);
            reply.Write((byte)1);
            reply.Write((byte)16);
            reply.Write((ushort)message.Length);
            reply.Write(message.ToCharArray());
            WriteText(reply, server);
            reply.Write((byte)0);
            reply.Write(1);
        }

        private static void WriteDone(BinaryWriter reply, ushort status, ushort command, long count)
        {
            reply.Write((byte)0xFD);
            reply.Write(status);
            reply.Write(command);
            reply.Write(count);
        }

        /// <summary>
        /// B_VARCHAR: the length in characters as one byte, then UTF-16.
        /// </summary>
        private static void WriteText(BinaryWriter reply, string text)
        {
            reply.Write((byte)text.Length);
            reply.Write(text.ToCharArray());
        }
    }
}
