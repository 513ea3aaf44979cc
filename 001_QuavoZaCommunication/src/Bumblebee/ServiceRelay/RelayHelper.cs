/*
 * Builds and reads the relay's wire data. Payloads are JSON in UTF-8, except byte arrays, which
 * pass through raw; the payload is then LZ4-wrapped and encrypted. A command first joins method
 * name, token and each argument with BinaryJoiner. GetPackage wraps an encrypted payload with a
 * version byte, service id and key id, and Unpack and GetServiceId read that layout back;
 * TryGetSendData sends through an IBinaryLink with a fresh call id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using LZ4;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using QuavoZa.Communication.Bumblebee.Network;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
	public static class RelayHelper
	{
		public const byte COMMAND_VERSION = 3;

		internal static byte[] SerializeEncryptAndCompress(object value, Encryption encryption)
		{
			byte[] dataValue;
			if (value is byte[])
				dataValue = (byte[])value;
			else
			{
				var data = JsonConvert.SerializeObject(value, Formatting.None);
				dataValue = Encoding.UTF8.GetBytes(data);
			}
			// Compression comes before encryption, so readers reverse it: decrypt first, then
			// unwrap.
			var binaryarr = LZ4Codec.Wrap(dataValue, 0, int.MaxValue);
			return encryption.Encrypt(binaryarr);
		}

		internal static byte[] SerializeEncryptAndCompress(string methodName, string tokendata,
			 IEnumerable<object> arguments, Encryption encryption)
		{
			// Part order is fixed: part 0 is the method name, part 1 the token and the rest the
			// arguments in call order, which GetCommandData relies on.
			var dataparts = new List<byte[]> { Encoding.UTF8.GetBytes(methodName), Encoding.UTF8.GetBytes(tokendata)};
			foreach (var arg in arguments)
			{
				if (arg is byte[])
					dataparts.Add((byte[])arg);
				else
					dataparts.Add(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(arg, Formatting.None)));

			}
			var data = BinaryJoiner.ToOneArray(dataparts);
			var binaryarr = LZ4Codec.Wrap(data, 0, int.MaxValue);
			var cryptData = encryption.Encrypt(binaryarr);

			return cryptData;
		}

		internal static CommandData GetCommandData(byte[] data, int inputOffset, Encryption encryption)
		{
			// Decrypts only the bytes after inputOffset, then parses the plaintext from its start.
			var decryptdata = encryption.Decrypt(data, inputOffset, data.Length - inputOffset);
			return GetCommandData(decryptdata, 0);
		}

		internal static CommandData GetCommandData(byte[] data, int inputOffset)
		{
			var bdata = LZ4Codec.Unwrap(data, 0);
			var dataparts = BinaryJoiner.ToSeveralArrays(bdata);
			return new CommandData
			{
				MethodName = Encoding.UTF8.GetString(dataparts[0]),
				AuthenticationToken = Encoding.UTF8.GetString(dataparts[1]),
				ArgumentData = dataparts.Skip(2).ToList()
			};
		}

		internal static T DecompressDecryptAndDeserialize<T>(byte[] data, int inputOffset, Encryption encryption)
		{
			var decryptdata = encryption.Decrypt(data);
			return DecompressAndDeserialize<T>(decryptdata, inputOffset);
		}

		internal static T DecompressAndDeserialize<T>(byte[] data, int inputOffset)
		{
			var decompresseddata = LZ4Codec.Unwrap(data, inputOffset);

			// Mirrors the serializer's raw pass-through: byte array results skip JSON.
			if (typeof(T) == typeof(byte[]))
			{
				return (T)(object)decompresseddata;
			}

			var jsondata = Encoding.UTF8.GetString(decompresseddata);
			return JsonConvert.DeserializeObject<T>(jsondata);
		}


		/// <summary>
		/// Matches arguments to parameter types by position; byte array parameters take the raw
		/// part, and all others are JSON-deserialized into that type.
		/// </summary>
		internal static object[] ResolveArgumentTypes(List<byte[]> argumentData, Type[] types)
		{
			var res = new List<object>();
			for (var i = 0; i < argumentData.Count; i++)
			{
				var type = types[i];
				if (type == typeof(byte[]))
				{
					res.Add(argumentData[i]);
				}
				else
				{
					res.Add(JsonConvert.DeserializeObject(Encoding.UTF8.GetString(argumentData[i]), types[i]));
				}
			}
			return res.ToArray();
		}


		/// <summary>
		/// Rejects any buffer whose first byte is not COMMAND_VERSION, then reads the service id as
		/// a host-order Int32 from bytes 1 to 4.
		/// </summary>
		public static int GetServiceId(byte[] inbuffer)
		{
			if (inbuffer[0] != COMMAND_VERSION)
			{
				throw new Exception("Bad protocol version. " + inbuffer[0] + " while " + COMMAND_VERSION + " was expected.");
			}
			var serviceId = BitConverter.ToInt32(inbuffer, 1);
			return serviceId;
		}

		/// <summary>
		/// Layout: 1 version byte, 4-byte service id, 4 zero bytes, 4-byte key length, UTF-8 key
		/// id, 4-byte data length, then the data, with all integers in host byte order. Key "k1"
		/// with 100 data bytes gives 119 bytes.
		/// </summary>
		internal static byte[] GetPackage(int serviceId, string keyId, byte[] innerdata)
		{
			var serviceKeybuffer = Encoding.UTF8.GetBytes(keyId);
			var headerbuffer = new byte[] { COMMAND_VERSION };
			var servicebuffer = BitConverter.GetBytes(serviceId);
			var dataoffsetbuffer = new byte[4];
			var innerkeylengthbuffer = BitConverter.GetBytes(serviceKeybuffer.Length);
			var innerdatalengthbuffer = BitConverter.GetBytes(innerdata.Length);

			var outputBinaryData = new byte[headerbuffer.Length + servicebuffer.Length + dataoffsetbuffer.Length
				 + innerkeylengthbuffer.Length + serviceKeybuffer.Length + innerdatalengthbuffer.Length + innerdata.Length];

			Buffer.BlockCopy(headerbuffer, 0, outputBinaryData, 0, headerbuffer.Length);
			Buffer.BlockCopy(servicebuffer, 0, outputBinaryData, headerbuffer.Length, servicebuffer.Length);
			Buffer.BlockCopy(dataoffsetbuffer, 0, outputBinaryData, headerbuffer.Length + servicebuffer.Length, dataoffsetbuffer.Length);

			Buffer.BlockCopy(innerkeylengthbuffer, 0, outputBinaryData, headerbuffer.Length + servicebuffer.Length + dataoffsetbuffer.Length, innerkeylengthbuffer.Length);
			Buffer.BlockCopy(serviceKeybuffer, 0, outputBinaryData, headerbuffer.Length + servicebuffer.Length + dataoffsetbuffer.Length + innerkeylengthbuffer.Length, serviceKeybuffer.Length);

			Buffer.BlockCopy(innerdatalengthbuffer, 0, outputBinaryData, headerbuffer.Length + servicebuffer.Length + dataoffsetbuffer.Length + innerkeylengthbuffer.Length + serviceKeybuffer.Length, innerdatalengthbuffer.Length);
			Buffer.BlockCopy(innerdata, 0, outputBinaryData, headerbuffer.Length + servicebuffer.Length + dataoffsetbuffer.Length + innerkeylengthbuffer.Length + serviceKeybuffer.Length + innerdatalengthbuffer.Length, innerdata.Length);
			return outputBinaryData;
		}

		static int callId = 0;
		static object lockCallId = new object();
		/// <summary>
		/// The counter is shared by all callers and incremented under a lock, so concurrent sends
		/// get distinct ids starting at 1.
		/// </summary>
		private static int GetNextCallId()
		{
			lock (lockCallId)
			{
				callId++;
				return callId;
			}
		}

		internal static byte[] TryGetSendData(IBinaryLink link, Uri uri, TimeSpan timeout, Guid clientId, byte[] buffer, bool raiseIfNetworkError)
		{
			var binaryLinkResponse = link.GetSendData(uri, timeout, clientId, GetNextCallId(), buffer);
			if (binaryLinkResponse.ResponseType == BinaryLinkResponseType.Success)
			{
				return binaryLinkResponse.Data;
			}
			// With raiseIfNetworkError false, a failure becomes an empty array instead of an
			// exception.
			if (raiseIfNetworkError)
			{
				throw new BinaryLinkFailException(binaryLinkResponse);
			}
			return new byte[0];
		}

		internal static void Unpack(byte[] inbuffer, out int serviceId,
			 out string keyId, out int datastart, out int datalen)
		{
			serviceId = GetServiceId(inbuffer);

			// Offsets follow GetPackage: key length at 9, key at 13, data length right after the
			// key and data 4 bytes later; for key "k1" that puts the length at 15 and the data at
			// 19.
			var keylen = BitConverter.ToInt32(inbuffer, 9);
			keyId = Encoding.UTF8.GetString(inbuffer, 13, keylen);
			datalen = BitConverter.ToInt32(inbuffer, 13 + keylen);
			datastart = 13 + keylen + 4;
		}
	}
}
